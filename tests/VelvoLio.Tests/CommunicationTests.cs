using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using StandInSonde;
using VelvoLio.AndroidBTFramework.Controller;
using VelvoLio.Common;
using VelvoLio.Controller;
using VelvoLio.Interface;
using VelvoLio.Models;
using VelvoLio.Models.ResponseModels;
using Xamarin.Forms;
using Xunit;

namespace VelvoLio.Tests
{
    /// <summary>
    /// The app's link as the head sets it up: CommunicationController over the Android Bluetooth
    /// controller (VelvoLio.AndroidBTFramework), which finds and connects to the stand-in sonde.
    /// </summary>
    public class CommunicationTests : IDisposable
    {
        private static readonly AndroidBluetoothController Bluetooth = new AndroidBluetoothController();
        private readonly Transport transport = new Transport(Bluetooth);
        private readonly Sonde sonde;

        public CommunicationTests()
        {
            // An app a test before left running has its own sonde in range and its own link.
            AppDriver.EndRunning();
            Forms.Init(new Activity(), null);
            sonde = Sonde.PutInRange();
            CommunicationController.Instance.Initialize(transport);
            DeviceListModel found = null;
            Assert.Equal(string.Empty, CommunicationController.Instance.GetAllTALRARELDevices((sender, e) => found = (DeviceListModel)e));
            Assert.True(Looper.RunUntil(() => found != null, TimeSpan.FromSeconds(5)));
            Assert.True(CommunicationController.Instance.ConnectToTALRARELDevice(0).Result);
            Assert.Equal(CommunicationStatus.Connected, CommunicationController.Instance.CurrentCommunicationStatus);
        }

        public void Dispose()
        {
            CommunicationController.Instance.DisconnectDevice();
            sonde.GoOutOfRange();
        }

        [Fact]
        public void RequestsGoOutOneAtATimeInOrderAndEachReplyReachesItsOwnHandler()
        {
            // Three callers at once, each asking its module for its identity and then a QC score.
            var modules = new[] { sonde.Modules[1], sonde.Modules[2], sonde.Modules[3] };
            var replies = new GenericDataModel[modules.Length, 2];
            Parallel.For(0, modules.Length, i =>
            {
                CommunicationController.Instance.CreateAndSendRequest<object>(1, new[] { 0, 0 }, new List<byte>(), (sender, e) => replies[i, 0] = (GenericDataModel)e, modules[i].Address);
                CommunicationController.Instance.CreateAndSendRequest(20, new[] { 0, modules[i].Codes[0] }, new List<byte>(), (sender, e) => replies[i, 1] = (GenericDataModel)e, modules[i].Address);
            });

            for (int i = 0; i < modules.Length; i++)
            {
                Assert.Equal(modules[i].Address, replies[i, 0].SourceAddress);
                Assert.Contains((List<AllDeviceInfoModel>)replies[i, 0].Response, info => info.SerialNumber == modules[i].Serial);
                Assert.Equal(new byte[] { 0, (byte)modules[i].Codes[0] }, replies[i, 1].RequestPacket.DeviceMeasurement);
                Assert.Equal(modules[i].Address, ((QCModel)replies[i, 1].Response).Address);
                // Each caller's second request went out after its first.
                int first = transport.Sent.FindIndex(frame => frame[14] == 1 && frame.Skip(3).Take(4).SequenceEqual(modules[i].Address));
                int second = transport.Sent.FindIndex(frame => frame[14] == 20 && frame.Skip(3).Take(4).SequenceEqual(modules[i].Address));
                Assert.True(first < second);
            }
            Assert.Equal(1, transport.MostAtOnce);
            Assert.Equal(Enumerable.Range(1, 6).Select(n => (byte)n), transport.Sent.Select(frame => frame[2]));
        }

        [Fact]
        public async Task AReplyThatNeverComesGivesNullAndIsLeftOutOfTheList()
        {
            var odo = sonde.Modules[2];
            // The replies of the mg/L measurement (10) are lost on the way.
            transport.LoseRepliesOf = 10;
            var executor = new CommandExecutor(CommunicationController.Instance);

            Assert.Null(await executor.ExecuteGetAsync(QcScore(odo, 10)));
            IList<GenericDataModel> replies = await executor.ExecuteGetAsync(new List<ICommandInfo> { QcScore(odo, 9), QcScore(odo, 10), QcScore(odo, 79) });

            Assert.Equal(new byte[] { 9, 79 }, replies.Select(reply => reply.RequestPacket.DeviceMeasurement[1]));
            Assert.All(replies, reply => Assert.IsType<QCModel>(reply.Response));
            Assert.Equal(4, transport.Sent.Count);
        }

        [Fact]
        public void ALostLinkSetsTheStatusAndSendsDeviceInterrupted()
        {
            var names = new List<string>();
            MessagingCenter.Subscribe<string>(this, MessengerKeys.DEVICE_INTERRUPTED, name => names.Add(name));
            try
            {
                sonde.GoOutOfRange();
                // Android reports the dropped link on the main loop.
                Assert.True(Looper.RunUntil(() => names.Count > 0, TimeSpan.FromSeconds(5)));
                Assert.Equal(CommunicationStatus.Interrupted, CommunicationController.Instance.CurrentCommunicationStatus);
                Assert.Contains("talrarel", Assert.Single(names));
            }
            finally
            {
                MessagingCenter.Unsubscribe<string>(this, MessengerKeys.DEVICE_INTERRUPTED);
            }
        }

        [Fact]
        public void ARequestOnALostLinkSetsTheStatusAndSendsDeviceInterrupted()
        {
            var names = new List<string>();
            bool answered = false;
            MessagingCenter.Subscribe<string>(this, MessengerKeys.DEVICE_INTERRUPTED, name => names.Add(name));
            try
            {
                // The main loop does not run, so the app learns of the loss from its next request.
                sonde.GoOutOfRange();
                CommunicationController.Instance.CreateAndSendRequest<object>(244, new[] { 0, 1 }, new List<byte>(), (sender, e) => answered = true);

                Assert.False(answered);
                Assert.Equal(CommunicationStatus.Interrupted, CommunicationController.Instance.CurrentCommunicationStatus);
                Assert.Single(names);
                // Android's own notice, delivered late, is not reported a second time.
                Looper.RunFor(TimeSpan.FromMilliseconds(300));
                Assert.Single(names);
            }
            finally
            {
                MessagingCenter.Unsubscribe<string>(this, MessengerKeys.DEVICE_INTERRUPTED);
            }
        }

        [Fact]
        public async Task TheScanListsTheSondeAndItsNetworkAndReadingsComeBack()
        {
            DeviceListModel found = null;
            CommunicationController.Instance.GetAllTALRARELDevices((sender, e) => found = (DeviceListModel)e);
            Assert.True(Looper.RunUntil(() => found != null, TimeSpan.FromSeconds(5)));
            Assert.Equal("talrarel Sonde 19A054320", Assert.Single(found.DeviceNameList).DeviceName);

            var executor = new CommandExecutor(CommunicationController.Instance);
            var root = new CommandInfo { Variable = 1, DeviceMeasurement = new byte[] { 0, 0 }, DestinationAddress = new byte[4], Data = new List<byte>() };
            Assert.Contains((List<AllDeviceInfoModel>)(await executor.ExecuteGetAsync(root)).Response, info => info.SerialNumber == sonde.Modules[0].Serial);
            var network = (List<AddressDataParamListModel>)(await executor.ExecuteGetAsync(new CommandInfo { Variable = 43, DeviceMeasurement = new byte[] { 0, 0 }, DestinationAddress = new byte[4], Data = new List<byte>(), RepsonseWaitingTime = 600 })).Response;
            Assert.Equal(sonde.Modules.Select(module => module.Address), network.Select(device => device.Address));
            Assert.Equal(sonde.Modules.SelectMany(module => module.Codes), network.SelectMany(device => device.ListCode.Select(code => (int)code)));
            var readings = (AddressDataListModel)(await executor.ExecuteGetAsync(new CommandInfo { Variable = 44, DeviceMeasurement = new byte[] { 0, 0 }, DestinationAddress = new byte[4], Data = new List<byte>() })).Response;
            Assert.Equal(18, readings.ListData.Count);
            // The barometer (code 16) comes first, near 760 mmHg.
            Assert.InRange(readings.ListData[0], 750f, 770f);
        }

        [Fact]
        public async Task ASettingWrittenReadsBack()
        {
            var executor = new CommandExecutor(CommunicationController.Instance);
            var id = System.Text.Encoding.BigEndianUnicode.GetBytes("Lake1").ToList();
            await executor.ExecuteSetAsync(new List<ICommandInfo> { new CommandInfo { Variable = 253, DeviceMeasurement = new byte[] { 0, 1 }, DestinationAddress = sonde.Modules[0].Address, Data = id } });

            Assert.Equal("Lake1", sonde.SondeId);
            var reply = await executor.ExecuteGetAsync(new CommandInfo { Variable = 253, DeviceMeasurement = new byte[] { 0, 1 }, DestinationAddress = sonde.Modules[0].Address, Data = new List<byte>() });
            Assert.Equal("Lake1", reply.Response);
        }

        [Fact]
        public void BluetoothTurnedOffWhileConnectedSendsDeviceInterrupted()
        {
            var names = new List<string>();
            MessagingCenter.Subscribe<string>(this, MessengerKeys.DEVICE_INTERRUPTED, name => names.Add(name));
            try
            {
                Android.Bluetooth.BluetoothAdapter.DefaultAdapter.Disable();
                Assert.True(Looper.RunUntil(() => names.Count > 0, TimeSpan.FromSeconds(5)));
                Assert.Equal(CommunicationStatus.Interrupted, CommunicationController.Instance.CurrentCommunicationStatus);
            }
            finally
            {
                MessagingCenter.Unsubscribe<string>(this, MessengerKeys.DEVICE_INTERRUPTED);
                Android.Bluetooth.BluetoothAdapter.DefaultAdapter.Enable();
                Looper.RunFor(TimeSpan.FromMilliseconds(100));
            }
        }

        private static ICommandInfo QcScore(Module module, byte measurement)
        {
            return new CommandInfo { Variable = 20, DeviceMeasurement = new byte[] { 0, measurement }, DestinationAddress = module.Address, Data = new List<byte>() };
        }

        /// <summary>
        /// The Bluetooth controller as the app sees it, noting each frame sent and how many exchanges
        /// ran at once; the replies of one measurement can be lost.
        /// </summary>
        private sealed class Transport : IBluetoothConnection
        {
            private readonly IBluetoothConnection bluetooth;
            private int running;

            public Transport(IBluetoothConnection bluetooth)
            {
                this.bluetooth = bluetooth;
            }

            public List<byte[]> Sent { get; } = new List<byte[]>();

            public int MostAtOnce { get; private set; }

            public int? LoseRepliesOf { get; set; }

            public bool IsBluetoothOn => bluetooth.IsBluetoothOn;

            public bool IsBluetoothHardwareAvailable => bluetooth.IsBluetoothHardwareAvailable;

            public string DeviceIdentifier => bluetooth.DeviceIdentifier;

            public Task<bool> TurnOnBluetooth(string deviceIdentifier = null) => bluetooth.TurnOnBluetooth(deviceIdentifier);

            public void ScanAndGetDevices(EventHandler deviceListEventHandler, string deviceIdentifier = null, int? pairingKey = null) => bluetooth.ScanAndGetDevices(deviceListEventHandler, deviceIdentifier, pairingKey);

            public void CancelScan() => bluetooth.CancelScan();

            public void PairBuetoothDevice(int index) => bluetooth.PairBuetoothDevice(index);

            public Task<bool> ConnectBTDevice(int index, EventHandler BluetoothTurnOffEventHandler) => bluetooth.ConnectBTDevice(index, BluetoothTurnOffEventHandler);

            public byte[] PerformReadCall(byte[] request, int delayInMiliseconds) => Exchange(request, () => bluetooth.PerformReadCall(request, delayInMiliseconds));

            public byte[] PerformReadCallForSondeFile(byte[] request, int delayInMiliseconds) => Exchange(request, () => bluetooth.PerformReadCallForSondeFile(request, delayInMiliseconds));

            public void Disconnect() => bluetooth.Disconnect();

            private byte[] Exchange(byte[] request, Func<byte[]> exchange)
            {
                MostAtOnce = Math.Max(MostAtOnce, Interlocked.Increment(ref running));
                try
                {
                    lock (Sent)
                    {
                        Sent.Add(request);
                    }
                    byte[] reply = exchange();
                    return request[13] == LoseRepliesOf ? null : reply;
                }
                finally
                {
                    Interlocked.Decrement(ref running);
                }
            }
        }
    }
}
