using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelvoLio.Common;
using VelvoLio.Handlers;
using VelvoLio.Interface;
using VelvoLio.Models;
using VelvoLio.Models.Domain.Common;
using VelvoLio.Parser;
using Xamarin.Forms;

namespace VelvoLio.Controller
{
    /// <summary>
    /// The link to the sonde over the platform's Bluetooth connection, which the app head hands over
    /// with Initialize before the app starts. Requests go out one at a time, in the order they were
    /// made, from one worker thread; the worker builds each request, sends it, waits for the reply
    /// and hands the reply to the request's handler.
    /// </summary>
    public class CommunicationController : ICommunicationController
    {
        /// <summary>
        /// A file packet (variable 239 on the sonde, {0, 1}) can arrive in several reads.
        /// </summary>
        private const int FileGetNext = 239;

        private static CommunicationController instance;

        private readonly BlockingCollection<Action> requests = new BlockingCollection<Action>();
        private readonly Thread worker;
        private IBluetoothConnection bluetoothConnection;
        private List<DeviceDetailModel> foundDevices;
        private string connectedDeviceName;

        public static CommunicationController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CommunicationController();
                }
                return instance;
            }
        }

        public CommunicationController()
        {
            worker = new Thread(RunRequests) { IsBackground = true, Name = "CommunicationController" };
            worker.Start();
        }

        public bool IsBluetoothHardwareAvailable => bluetoothConnection.IsBluetoothHardwareAvailable;

        public bool IsBluetoothOn => bluetoothConnection.IsBluetoothOn;

        public HardwareType RootDeviceType { get; set; }

        public byte[] SondeAddress { get; set; }

        public byte[] RootDeviceAddress { get; set; }

        public CommunicationStatus CurrentCommunicationStatus { get; set; }

        /// <summary>
        /// The platform's Bluetooth connection; the app head sets it before the app starts.
        /// </summary>
        public void Initialize(IBluetoothConnection bluetoothConnection)
        {
            this.bluetoothConnection = bluetoothConnection;
        }

        /// <summary>
        /// Empty when Bluetooth is on or being turned on; otherwise the reason it is not.
        /// </summary>
        public async Task<string> TurnOnBluetooth()
        {
            if (!bluetoothConnection.IsBluetoothHardwareAvailable)
            {
                return GenericConstants.NO_BLUETOOTH_HARDWARE;
            }
            return await bluetoothConnection.TurnOnBluetooth(GenericConstants.TALRAREL_DEVICE_IDENTIFIER) ? string.Empty : GenericConstants.NO_BLUETOOTH_CONNECTION;
        }

        /// <summary>
        /// Starts a scan for the sondes; the handler gets the names found (DeviceListModel) once the
        /// scan ends. Returns empty, or the reason no scan started.
        /// </summary>
        public string GetAllTALRARELDevices(EventHandler DeviceDiscoveryEvent)
        {
            if (!bluetoothConnection.IsBluetoothHardwareAvailable)
            {
                return GenericConstants.NO_BLUETOOTH_HARDWARE;
            }
            if (!bluetoothConnection.IsBluetoothOn)
            {
                return GenericConstants.NO_BLUETOOTH_CONNECTION;
            }
            bluetoothConnection.ScanAndGetDevices((sender, e) =>
            {
                // Kept so that a lost link can be reported with the connected device's name.
                foundDevices = (e as DeviceListModel)?.DeviceNameList;
                DeviceDiscoveryEvent?.Invoke(sender, e);
            }, GenericConstants.TALRAREL_DEVICE_IDENTIFIER, GenericConstants.PAIRING_KEY);
            return string.Empty;
        }

        public string PairSelectedTALRARELDevice(int selectedItem)
        {
            bluetoothConnection.PairBuetoothDevice(selectedItem);
            return string.Empty;
        }

        public void CancelScan()
        {
            try
            {
                bluetoothConnection.CancelScan();
            }
            catch (NullReferenceException)
            {
                // The transport has no adapter before its first scan, so there is nothing to cancel.
            }
        }

        /// <summary>
        /// Connects to the device at this index of the last scan. A new link starts with fresh
        /// sequence numbers and no request waiting for a reply.
        /// </summary>
        public async Task<bool> ConnectToTALRARELDevice(int index)
        {
            bool isConnected = await bluetoothConnection.ConnectBTDevice(index, BluetoothTurnedOff);
            if (isConnected)
            {
                connectedDeviceName = foundDevices?.ElementAtOrDefault(index)?.DeviceName;
                RunOnWorker(ResetLink);
                CurrentCommunicationStatus = CommunicationStatus.Connected;
            }
            return isConnected;
        }

        public void DisconnectDevice()
        {
            bluetoothConnection.Disconnect();
            CurrentCommunicationStatus = CommunicationStatus.Disconnected;
            RunOnWorker(ResetLink);
        }

        /// <summary>
        /// Returns once the request was sent and its reply, if one came within responseWaitingTime,
        /// was handed to functionalityEvent (on the worker thread). A handler that sends a further
        /// request does not wait for it.
        /// </summary>
        public void CreateAndSendRequest<T>(int variable, int[] deviceMeasurement, List<byte> data, EventHandler functionalityEvent, byte[] destinationAddress = null, int commandType = 0, int responseWaitingTime = 500)
        {
            RunOnWorker(() => SendRequest<T>(variable, deviceMeasurement, data, functionalityEvent, destinationAddress, commandType, responseWaitingTime));
        }

        public void CreateAndSendRequest(int variable, int[] deviceMeasurement, List<byte> data, EventHandler functionalityEvent, byte[] destinationAddress = null, int commandType = 0, int responseWaitingTime = 500)
        {
            CreateAndSendRequest<object>(variable, deviceMeasurement, data, functionalityEvent, destinationAddress, commandType, responseWaitingTime);
        }

        /// <summary>
        /// Building the request also subscribes its handler, and the parser invokes it.
        /// </summary>
        private void SendRequest<T>(int variable, int[] deviceMeasurement, List<byte> data, EventHandler functionalityEvent, byte[] destinationAddress, int commandType, int responseWaitingTime)
        {
            byte[] request = RequestHandler.Instance.GetRequestBytes(commandType, variable, deviceMeasurement, data, functionalityEvent, typeof(T), destinationAddress);
            byte[] reply;
            try
            {
                reply = variable == FileGetNext && deviceMeasurement != null && deviceMeasurement.Length > 1 && deviceMeasurement[1] == 1
                    ? bluetoothConnection.PerformReadCallForSondeFile(request, responseWaitingTime)
                    : bluetoothConnection.PerformReadCall(request, responseWaitingTime);
            }
            catch (Exception)
            {
                // DeviceConnectionInterruptException, or the transport's attempt to reopen a
                // dropped socket failed: either way the link is lost.
                OnLinkLost(connectedDeviceName);
                return;
            }
            if (reply != null)
            {
                ResponseHandler.Instance.GetData<T>(reply);
            }
        }

        /// <summary>
        /// Queues the work for the worker and waits until it is done, so a caller's loop cannot run
        /// ahead of the link. On the worker itself (a handler) it only queues.
        /// </summary>
        private void RunOnWorker(Action work)
        {
            var done = new ManualResetEventSlim();
            requests.Add(() =>
            {
                try
                {
                    work();
                }
                catch (Exception)
                {
                    // A failing parser or handler costs its own reply only.
                }
                finally
                {
                    done.Set();
                }
            });
            if (Thread.CurrentThread != worker)
            {
                done.Wait();
            }
        }

        private void RunRequests()
        {
            foreach (Action request in requests.GetConsumingEnumerable())
            {
                request();
            }
        }

        private void ResetLink()
        {
            SequenceHandler.Instance.ResetSequence();
            EventController.Instance.FunctionalityEventList.Clear();
            CommandParser.Instance.Dispose();
        }

        /// <summary>
        /// Raised by the transport when Bluetooth goes off or the device drops the link; the sender
        /// is the name it reports (the adapter's own when Bluetooth goes off), so the connected
        /// device's name is reported when known.
        /// </summary>
        private void BluetoothTurnedOff(object sender, EventArgs e)
        {
            OnLinkLost(connectedDeviceName ?? sender as string);
        }

        /// <summary>
        /// Screens learn of a lost link from the "DeviceInterrupted" message, once per link and not
        /// after the app disconnected it.
        /// </summary>
        private void OnLinkLost(string deviceName)
        {
            if (CurrentCommunicationStatus != CommunicationStatus.Connected)
            {
                return;
            }
            CurrentCommunicationStatus = CommunicationStatus.Interrupted;
            MessagingCenter.Send<string>(deviceName ?? string.Empty, MessengerKeys.DEVICE_INTERRUPTED);
        }
    }
}
