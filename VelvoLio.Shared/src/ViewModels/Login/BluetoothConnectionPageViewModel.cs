using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VelvoLio.Controller;
using VelvoLio.Controller.Functionality;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models;
using VelvoLio.Shared.Helpers;
using VelvoLio.Shared.ViewModels.DataModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelvoLio.Shared.ViewModels.Login
{
    /// <summary>
    /// Scans for sondes and connects to the one tapped, or to the last connected one when
    /// "BluetoothAutoConnect" is on and the page was not opened by a disconnect.
    /// </summary>
    public class BluetoothConnectionPageViewModel : VMBase
    {
        private bool _isConnecting;

        private bool _connectAutomatically;
        public bool ConnectAutomatically
        {
            get { return _connectAutomatically; }
            set
            {
                _connectAutomatically = value;
                OnPropertyChanged(nameof(ConnectAutomatically));
            }
        }

        private string _lastConnectedDevice;
        public string LastConnectedDevice
        {
            get { return _lastConnectedDevice; }
            set
            {
                _lastConnectedDevice = value;
                OnPropertyChanged(nameof(LastConnectedDevice));
            }
        }

        private ObservableCollection<DeviceDetailModel> _listDeviceName = new ObservableCollection<DeviceDetailModel>();
        public ObservableCollection<DeviceDetailModel> ListDeviceName
        {
            get { return _listDeviceName; }
            set
            {
                _listDeviceName = value;
                OnPropertyChanged(nameof(ListDeviceName));
            }
        }

        public ICommand GetDevicesCommand { get; private set; }

        public BluetoothConnectionPageViewModel(bool isDisconnected)
        {
            GetDevicesCommand = new Command(GetDevices);
            LastConnectedDevice = DBController.Instance.GetLastConnectedEXOdevice(CurrentUserId());
            // "No Device" is what DBController returns when the user has no preference row.
            ConnectAutomatically = !isDisconnected && Preferences.Get("BluetoothAutoConnect", false)
                && !string.IsNullOrEmpty(LastConnectedDevice) && LastConnectedDevice != "No Device";
            GetDevices();
        }

        /// <summary>
        /// The ID of the signed-in user's row, or 0 (the default user) when there is none.
        /// </summary>
        internal static int CurrentUserId()
        {
            return DBController.Instance.GetUser(Preferences.Get("LoggedinUserName", string.Empty))?.ID ?? 0;
        }

        /// <summary>
        /// Connects to the device at its place in the scanned list and publishes the device network
        /// to ApplicationState; the device is remembered as the user's last one only on success.
        /// </summary>
        internal static async Task<bool> ConnectAndReadNetwork(DeviceDetailModel device, IList<DeviceDetailModel> devices)
        {
            int index = devices.IndexOf(device);
            if (index < 0 || !await CommunicationController.Instance.ConnectToTALRARELDevice(index))
            {
                return false;
            }
            ApplicationState.Instance.ConnectedDeviceBluetoothName = device.DeviceName;
            if (!await ExoInformation.Instance.FetchExoNetwork() || !await ExoInformation.Instance.FetchDetails())
            {
                return false;
            }
            DBController.Instance.SetLastConnectedEXOdevice(CurrentUserId(), device.DeviceName);
            return true;
        }

        private void GetDevices()
        {
            ListDeviceName = new ObservableCollection<DeviceDetailModel>();
            string error = CommunicationController.Instance.GetAllTALRARELDevices(OnDevicesFound);
            if (!string.IsNullOrEmpty(error))
            {
                ConnectAutomatically = false;
                UIMessageController.DisplayAlert("Alert", error, "OK");
            }
        }

        private void OnDevicesFound(object sender, EventArgs e)
        {
            var devices = (e as DeviceListModel)?.DeviceNameList ?? new List<DeviceDetailModel>();
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The list keeps the scan order, since the connect call takes the index.
                ListDeviceName = new ObservableCollection<DeviceDetailModel>(devices);
                if (ConnectAutomatically)
                {
                    var lastDevice = devices.FirstOrDefault(d => d.DeviceName == LastConnectedDevice);
                    if (lastDevice != null)
                    {
                        await ConnectToDevice(lastDevice);
                    }
                    ConnectAutomatically = false;
                }
            });
        }

        /// <summary>
        /// On success opens the live data dashboard; on failure says so and stays on this page.
        /// </summary>
        public async Task ConnectToDevice(DeviceDetailModel device)
        {
            if (_isConnecting)
            {
                return;
            }
            _isConnecting = true;
            await Utils.Instance.StartLoader("Connecting to " + device.DeviceName);
            bool isConnected = await Task.Run(() => ConnectAndReadNetwork(device, ListDeviceName));
            if (!isConnected)
            {
                Disconnect();
            }
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Utils.Instance.StopLoader();
                _isConnecting = false;
                if (isConnected)
                {
                    PushPageToMasterDetail(new LiveDataCollapsedStatus());
                }
                else
                {
                    ConnectAutomatically = false;
                    UIMessageController.DisplayAlert("Alert", "Unable to connect to " + device.DeviceName, "OK");
                }
            });
        }
    }
}
