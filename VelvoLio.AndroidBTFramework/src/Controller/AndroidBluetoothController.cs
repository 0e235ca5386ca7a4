/*
 * Finds, pairs and connects Bluetooth devices and runs request–reply exchanges with the connected
 * one. ScanAndGetDevices registers a BluetoothReceiver whose events fill the static foundBTDevices
 * list and, when discovery ends or is cancelled, hand that list once to the caller's handler.
 * Positions in that list are the indices passed to PairBuetoothDevice and ConnectBTDevice.
 * ConnectBTDevice opens an RFCOMM socket and publishes it in the static btSocket, which
 * BluetoothConnection uses during PerformReadCall and PerformReadCallForSondeFile. Adapter-off and
 * ACL-disconnect broadcasts run Disconnect and then the handler saved by ConnectBTDevice.
 */
using Android.Bluetooth;
using Android.Content;
using VelvoLio.AndroidBTFramework.Bluetooth;
using VelvoLio.AndroidBTFramework.CustomEventArgs;
using VelvoLio.Interface;
using VelvoLio.AndroidBTFramework.Controller;
using VelvoLio.Models;
using VelvoLio.Models.Exceptions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
// For More information about bluetooth refer http://www.developer.com/net/net/bluetooth-for-mobile-devices-with-android-sdk.html
namespace VelvoLio.AndroidBTFramework.Controller
{
    /// <summary>
    /// To implement Bluetooth functionalities
    /// </summary>
    public class AndroidBluetoothController : BroadcastReceiver, IBluetoothConnection
    {
        /// <summary>
        /// Set when ScanAndGetDevices registers receivers; while it is non-null, later scans skip
        /// registration. Disconnect sets it back to null.
        /// </summary>
        BluetoothReceiver btReceiver;

        /// <summary>
        /// Created by the first PerformReadCall or PerformReadCallForSondeFile and reused
        /// afterwards.
        /// </summary>
        BluetoothConnection btConnection;

        /// <summary>
        /// Bluetooth adapter
        /// </summary>
        private static BluetoothAdapter btAdapter;

        /// <summary>
        /// Static and shared with BluetoothConnection: ConnectBTDevice sets it after a successful
        /// connect, and Disconnect closes and clears it.
        /// </summary>
        public static BluetoothSocket btSocket;

        private List<BluetoothSocket> connectionSockets = new List<BluetoothSocket>();

        /// <summary>
        /// List to store discovered devices
        /// </summary>
        private static List<BluetoothDevice> foundBTDevices = new List<BluetoothDevice>();

        /// <summary>
        /// Set by Rec_DeviceFound for devices already bonded or bonding; Rec_DiscoveryFinished
        /// clears it only when no unbonded device turned up.
        /// </summary>
        private bool isPairedDeviceAvailable;
        /// <summary>
        /// Set when an unbonded device is found and asked to bond; reset when discovery starts.
        /// </summary>
        private bool isDiscoverableDeviceAvailable;

        /// <summary>
        /// Chosen on the first Log call and then reused, so later messages append to that one file.
        /// </summary>
        private static string localCommLogFilePath = string.Empty;

        /// <summary>
        /// Static one-shot handler: SendDeviceListToUI invokes it and then clears it, so each
        /// scan's caller gets at most one list.
        /// </summary>
        private static event EventHandler deviceDiscoveryEvent;

        /// <summary>
        /// Both properties query the default adapter directly, so they work before any scan has set
        /// btAdapter.
        /// </summary>
        public bool IsBluetoothOn => BluetoothAdapter.DefaultAdapter is not null && BluetoothAdapter.DefaultAdapter.IsEnabled;

        public bool IsBluetoothHardwareAvailable => BluetoothAdapter.DefaultAdapter is not null;
        
        public string DeviceIdentifier { get; private set; }

        public static int? PairingKey { get; private set; }

        /// <summary>
        /// Saved by ConnectBTDevice; RaiseBluetoothTurnOffEvent calls it with the adapter or device
        /// name as sender and null arguments.
        /// </summary>
        private EventHandler BluetoothTurnOffEventHandlerLocal;

        /// <summary>
        /// Returns true once an adapter exists, even if the user has only been asked to enable it,
        /// because that request completes later in the activity.
        /// </summary>
        public async Task<bool> TurnOnBluetooth(string deviceIdentifier = null)
        {
            DeviceIdentifier = deviceIdentifier;
            return await InitializeBluetooth();
        }

        /// <summary>
        /// The index refers to foundBTDevices, which is cleared when a scan starts discovery and
        /// grows as devices are found; a finished bond updates its entry in place.
        /// </summary>
        public void PairBuetoothDevice(int index)
        {
            // An index outside the list throws ArgumentOutOfRangeException; the bond itself
            // completes later and is reported through Rec_BondStateChanged.
            foundBTDevices[index].CreateBond();
        }

        /// <summary>
        /// Returns false for an empty list, a bad index or any failure while connecting. There is
        /// no await, so the blocking socket Connect runs on the caller's thread.
        /// </summary>
        public async Task<bool> ConnectBTDevice(int index,EventHandler BluetoothTurnOffEventHandler)
        {
            try
            {
                //Raising event to be handled  in mainactivity when Bluetooth is turned off externally.
                BluetoothTurnOffEventHandlerLocal = BluetoothTurnOffEventHandler;
                if (foundBTDevices.Count == 0)
                {
                    return false;
                }
                BluetoothDevice device = foundBTDevices[index];

                //Opens Socket with the remote device using well known SPP UUID
                var mUuid = Java.Util.UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");
                var socket = device.CreateRfcommSocketToServiceRecord(mUuid);

                socket.Connect();

                connectionSockets.Add(socket);
                // btSocket changes only after Connect succeeds, so a failed attempt leaves the
                // previous socket in place.
                btSocket = socket;

                return true;
            }
            catch(Exception )
            {
                return false;
            }
            
        }

        /// <summary>
        /// Connects if needed, writes the request, sleeps for the given delay and returns whatever
        /// Read then finds. Because Read does not wait, the result may be null or partial. An
        /// IOException during the exchange becomes DeviceConnectionInterruptException; exceptions
        /// from Connect, which runs before the try, are not wrapped.
        /// </summary>
        public byte[] PerformReadCall(byte[] request, int delayInMiliseconds)
        {
            byte[] response = null;
            if(btConnection is null)
            {
                btConnection = new BluetoothConnection();
            }
            btConnection.Connect();

            try
            {

                btConnection.Write(request);
                // Log entries use BitConverter's dash-separated hex; bytes 0x0A and 0xFF give
                // "0A-FF".
                SondeStaticDetails.SondeCommLogList.Add("SW U :" + "-" + BitConverter.ToString(request));
                System.Threading.Thread.Sleep(delayInMiliseconds);
                // Read returns every chunk that has arrived, joined, or null when nothing has arrived yet.
                response = btConnection.Read()?.ToArray();

                if (response != null)
                {
                    // Counters grow only when a reply arrived; a 10-byte request answered with 23
                    // bytes adds 23 to RcvdPktCounter and 10 to SndPktCounter.
                    int bytesRead = response.Count();
                    SondeStaticDetails.SondeCommLogList.Add("SW U :" + bytesRead + "-" + BitConverter.ToString(response));
                    SondeStaticDetails.RcvdPktCounter += bytesRead;
                    SondeStaticDetails.SndPktCounter += request.Length;
                }
            }
            catch (Java.IO.IOException e)
            {
                throw new DeviceConnectionInterruptException(e.Message);
            }
            return response;
        }
        /// <summary>
        /// Same exchange as PerformReadCall, but reads through ReadForImportSondeFile, which waits
        /// for a complete reply and validates it. It writes no log entries or counters.
        /// </summary>
        public byte[] PerformReadCallForSondeFile(byte[] request, int delayInMiliseconds)
        {
            byte[] response = null;
            if (btConnection is null)
            {
                btConnection = new BluetoothConnection();
            }
            btConnection.Connect();

            try
            {

                btConnection.Write(request);
                System.Threading.Thread.Sleep(100);
                response = btConnection.ReadForImportSondeFile()?.ToArray();
            }
            catch (Java.IO.IOException e)
            {
                throw new DeviceConnectionInterruptException(e.Message);
            }
            return response;
        }

        private void RefreshConnection()
        {
            try
            {
                if (btAdapter != null)
                {
                    if (btAdapter.IsDiscovering)
                    {
                        btAdapter.CancelDiscovery();
                        btAdapter.Dispose();
                        btAdapter = null;
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Scan the Bluetooth devices and report the discovered devices through the given handler
        /// </summary>
        public void ScanAndGetDevices(System.EventHandler deviceListEventHandler, string deviceIdentifier = null, int? pairingKey = null)
        {
            DeviceIdentifier = deviceIdentifier;
            PairingKey = pairingKey;
            btAdapter = BluetoothAdapter.DefaultAdapter;

            // Without an adapter, the current activity is finished and the handler is never
            // called.
            if (btAdapter is null)
            {
                var activity = Xamarin.Forms.Forms.Context as Android.App.Activity;
                activity.Finish();
                return;
            }
            deviceDiscoveryEvent = deviceListEventHandler;
            // Receivers are registered only while btReceiver is null; because Disconnect clears
            // it, the next scan after a disconnect registers them again.
            if (btReceiver == null)
            {
                if (!btAdapter.IsEnabled)
                {
                    // The enable request goes to the user with request code 2; the scan continues
                    // without waiting for the answer.
                    Intent enableBT = new Intent(BluetoothAdapter.ActionRequestEnable);
                    ((Android.App.Activity)Xamarin.Forms.Forms.Context).StartActivityForResult(enableBT, 2);
                }
                btReceiver = new BluetoothReceiver(deviceIdentifier);

                btReceiver.DeviceFound += new BluetoothReceiver.DeviceFoundEventHandler(Rec_DeviceFound);
                ((Android.App.Activity)Xamarin.Forms.Forms.Context).RegisterReceiver(btReceiver, new IntentFilter(BluetoothDevice.ActionFound));

                btReceiver.DiscoveryStarted += new EventHandler(Rec_DiscoveryStarted);
                ((Android.App.Activity)Xamarin.Forms.Forms.Context).RegisterReceiver(btReceiver, new IntentFilter(BluetoothAdapter.ActionDiscoveryStarted));

                btReceiver.DiscoveryFinished += new EventHandler(Rec_DiscoveryFinished);
                ((Android.App.Activity)Xamarin.Forms.Forms.Context).RegisterReceiver(btReceiver, new IntentFilter(BluetoothAdapter.ActionDiscoveryFinished));

                btReceiver.BondStateChanged += new BluetoothReceiver.BondStateChangedEventHandler(Rec_BondStateChanged);
                ((Android.App.Activity)Xamarin.Forms.Forms.Context).RegisterReceiver(btReceiver, new IntentFilter(BluetoothDevice.ActionBondStateChanged));

                ((Android.App.Activity)Xamarin.Forms.Forms.Context).RegisterReceiver(this, new IntentFilter(BluetoothAdapter.ActionStateChanged));

                ((Android.App.Activity)Xamarin.Forms.Forms.Context).RegisterReceiver(this, new IntentFilter(BluetoothDevice.ActionAclDisconnected));
            }

            // A call during discovery only cancels it, without clearing the list, so the
            // discovery-finished event delivers the current list.
            if (btAdapter.IsDiscovering)
            {
                btAdapter.CancelDiscovery();
                return;
            }
            // Clearing here makes indices from an earlier scan invalid.
            foundBTDevices.Clear();
            btAdapter.Enable();
            btAdapter.StartDiscovery();
        }


        public override void OnReceive(Context context, Intent intent)
        {
            string reason = string.Empty;

            // Any exception raised while handling a broadcast is swallowed here.
            try
            {
                switch (intent.Action)
                {
                    case BluetoothAdapter.ActionStateChanged:
                        // A missing extra yields int.MinValue, which matches no case and is
                        // ignored.
                        switch ((State)intent.GetIntExtra(BluetoothAdapter.ExtraState, int.MinValue))
                        {
                            case State.Disconnected:
                            case State.Off:
                                // btAdapter is set by ScanAndGetDevices or TurnOnBluetooth, so an
                                // off state seen before either of them is ignored.
                                if(btAdapter is not null)
                                {
                                    RaiseBluetoothTurnOffEvent(btAdapter.Name);

                                }
                                break;
                            case State.TurningOn:
                            case State.On:
                            case State.TurningOff:
                            default:
                                break;
                        }
                        break;
                    // An ACL disconnect of the socket's remote device is treated like Bluetooth
                    // going off, which tears down the connection and notifies the UI.
                    case BluetoothDevice.ActionAclDisconnected:
                        var disconnectedDevice = (BluetoothDevice)intent.GetParcelableExtra(BluetoothDevice.ExtraDevice);
                        // Only a disconnect of the device behind btSocket counts; other devices
                        // dropping are ignored.
                        if (btSocket != null && disconnectedDevice?.Address == btSocket.RemoteDevice.Address)
                        {
                            RaiseBluetoothTurnOffEvent(btSocket.RemoteDevice.Name);
                        }
                      
                        break;
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Disconnect runs before the handler, so the socket is already closed when the caller is
        /// told. If ConnectBTDevice never set the handler, invoking it throws and OnReceive
        /// swallows the exception.
        /// </summary>
        private void RaiseBluetoothTurnOffEvent(string senderName)
        {
            Disconnect();
            BluetoothTurnOffEventHandlerLocal(senderName,null);
        }


        /// <summary>
        /// Names are mapped in list order, so each position matches the index that
        /// PairBuetoothDevice and ConnectBTDevice expect. Once the handler has been used, nothing
        /// more is sent.
        /// </summary>
        public static void SendDeviceListToUI()
        {
            List<DeviceDetailModel> devoceDetailModels = foundBTDevices.Select(data => new DeviceDetailModel { DeviceName = GetBTFriendlyName(data.Name) }).ToList();
            DeviceListModel devoceList = new DeviceListModel();
            devoceList.DeviceNameList = devoceDetailModels;
            if (deviceDiscoveryEvent != null)
            {
                deviceDiscoveryEvent.Invoke(btAdapter, devoceList);

                deviceDiscoveryEvent = null;
            }
        }

        /// <summary>
        /// For example, "Probe%20One" becomes "Probe One"; other escapes stay as they are.
        /// </summary>
        private static string GetBTFriendlyName(string deviceName)
        {
            return deviceName.Replace("%20", " ");
        }

        /// <summary>
        /// Initialize Bluetooth.
        /// </summary>
        /// <returns>Status of bluetooth initialisation</returns>
        private async Task<bool> InitializeBluetooth()
        {
            try
            {
                btAdapter = BluetoothAdapter.DefaultAdapter;
                if (btAdapter is null)
                {
                    var activity = Xamarin.Forms.Forms.Context as Android.App.Activity;
                    activity.Finish();
                    return false;
                }
                if (!btAdapter.IsEnabled)
                {
                    Intent enableBT = new Intent(BluetoothAdapter.ActionRequestEnable);
                    ((Android.App.Activity)Xamarin.Forms.Forms.Context).StartActivityForResult(enableBT, 2);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        private void Rec_DiscoveryStarted(object sender, EventArgs e)
        {
            isDiscoverableDeviceAvailable = false;
        }

        private void Rec_DiscoveryFinished(object sender, EventArgs e)
        {
            // Both flags are reset only when bonded devices were seen and no unbonded one;
            // otherwise they stay set until the next discovery starts.
            if (isPairedDeviceAvailable && !isDiscoverableDeviceAvailable)
            {
                isPairedDeviceAvailable = false;
                isDiscoverableDeviceAvailable = false;
            }
            if (btAdapter.IsDiscovering)
            {
                btAdapter.CancelDiscovery();
            }
            SendDeviceListToUI();
        }

        /// <summary>
        /// Callback to find the Bluetooth device is found
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">DeviceFoundEventArgs</param>
        private void Rec_DeviceFound(object sender, DeviceFoundEventArgs e)
        {
            // Events without a device or a name are dropped, so every listed device has a name for
            // the UI list.
            if (e.Device is null)
            {
                return;
            }
            if (e.Device.Name is null)
            {
                return;
            }
            // Assumes DeviceIdentifier is lower-case, since the device name is lowered
            // before the match; a null identifier matches every named device.
            if (DeviceIdentifier is null || e.Device.Name.ToLower().Contains(DeviceIdentifier))
            {
                // A device seen again is removed and appended, so it moves to the end and the
                // indices of the devices after it shift down by one.
                if (foundBTDevices.FirstOrDefault(a => a.Address.Equals(e.Device.Address)) != null)
                {
                    foundBTDevices.RemoveAll(a => a.Address.Equals(e.Device.Address));
                }
                foundBTDevices.Add(e.Device);
                // Unbonded devices get a bond request at once, after the pairing receiver is
                // registered; a failure there is ignored and the device stays listed.
                if (e.Device.BondState == Bond.Bonded || e.Device.BondState == Bond.Bonding)
                {
                    isPairedDeviceAvailable = true;
                }
                else
                {
                    try
                    {

                        IntentFilter filter = new IntentFilter(BluetoothDevice.ActionPairingRequest);
                        ((Android.App.Activity)Xamarin.Forms.Forms.Context).RegisterReceiver(BTPairingReceiver.Instance, filter);
                        e.Device.CreateBond();
                    }
                    catch (Exception)
                    {

                    }
                    isDiscoverableDeviceAvailable = true;
                }

            }
        }

        /// <summary>
        /// Only transitions to Bonded are handled, and a device that is not in the list is ignored.
        /// </summary>
        private void Rec_BondStateChanged(object sender, BondStateChangedEventArgs e)
        {
            if (e.NewState == Bond.Bonded)
            {
                // A device that has finished bonding is updated in place in the found list.
                int bondedIndex = foundBTDevices.FindIndex(a => a.Address.Equals(e.Device.Address));
                if (bondedIndex >= 0)
                {
                    foundBTDevices[bondedIndex] = e.Device;
                }
            }
        }

        // Try to close the bluetooth connection if it exist
        /// <summary>
        /// Bluetooth connection close
        /// </summary>
        public void Disconnect()
        {
            try
            {
                // With no socket, the receiver reference is just dropped, so the next
                // ScanAndGetDevices registers a new receiver.
                if (btSocket == null)
                {
                    btReceiver = null;
                    return;
                }
                if (btReceiver != null)
                {
                    btReceiver.DeviceFound -= Rec_DeviceFound;
                    btReceiver.DiscoveryStarted -= Rec_DiscoveryStarted;
                    btReceiver.DiscoveryFinished -= Rec_DiscoveryFinished;
                    btReceiver.BondStateChanged -= Rec_BondStateChanged;
                    ((Android.App.Activity)Xamarin.Forms.Forms.Context).UnregisterReceiver(btReceiver);
                    btReceiver.Dispose();
                    btReceiver = null;
                }
                // The socket is closed and cleared also when its link has already dropped, so that
                // no later read or write reopens it.
                btSocket.Close();
                btSocket.Dispose();
                btSocket = null;
            }
            catch
            {
                // Any exception stops the sequence at that step and is only logged, so later steps
                // such as clearing btSocket may not run.
                Debugger.Log(1, "Disconnect", "Error in disconnecting. Please check the device.");
            }
        }

        /// <summary>
        /// Cancel Scanning
        /// </summary>
        public void CancelScan()
        {
            if (btAdapter.IsDiscovering)
            {
                btAdapter.CancelDiscovery();
                SendDeviceListToUI();
            }
        }

        private string GetYSIPPacketAnalyzed(string hexPacket)
        {
            try
            {
                // Cuts the hex string at fixed character offsets into nine fields of 2, 2, 2, 8,
                // 8, 8, 4, the remainder, and 4 characters. A 46-character string leaves 46 − 38 =
                // 8 characters for the remainder. Strings shorter than 38 characters make
                // Substring throw and yield the fallback text.
                string YSIPPacketString = string.Format("{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}-{8}", hexPacket.Substring(0, 2), hexPacket.Substring(2, 2), hexPacket.Substring(4, 2),
                    hexPacket.Substring(6, 8), hexPacket.Substring(14, 8), hexPacket.Substring(22, 8), hexPacket.Substring(30, 4),
                    hexPacket.Substring(34, hexPacket.Length - 38), hexPacket.Substring(hexPacket.Length - 4, 4));
                return YSIPPacketString;
            }
            catch
            {
                return "INVALID or MULTIPLE PACKET";
            }
        }

        private void Log(string message)
        {
            Java.IO.File path = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads);

            // The name holds the call's time, zero-padded, followed by the culture's AM/PM
            // designator from "tt".
            string logFileName = string.Format("{0}-{1}-{2}_{3}-{4}-{5} {6}.txt", DateTime.Now.Year, DateTime.Now.Month.ToString("d2"),
            DateTime.Now.Day.ToString("d2"), DateTime.Now.Hour.ToString("d2"), DateTime.Now.Minute.ToString("d2"),
            DateTime.Now.Second.ToString("d2"), DateTime.Now.ToString("tt"));
            if (string.IsNullOrEmpty(localCommLogFilePath))
            {
                localCommLogFilePath = string.Format(Path.Combine(path.ToString(), "KMComLog_" + logFileName));
            }
            // UTF8Encoding(true) writes a byte-order mark only when the file is new.
            File.AppendAllText(localCommLogFilePath, message + Environment.NewLine, new UTF8Encoding(true));
        }
    }
}
