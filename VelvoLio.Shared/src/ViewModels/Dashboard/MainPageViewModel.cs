using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using VelvoLio.Common;
using VelvoLio.Controller;
using VelvoLio.Controller.Functionality;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models;
using VelvoLio.Shared.ViewModels.Login;
using Xamarin.Forms;

namespace VelvoLio.Shared.ViewModels.Dashboard
{
    /// <summary>
    /// LandingPage: turn Bluetooth on, scan, connect (network and live parameters are read before
    /// the page shows "Live Data"), disconnect, and open the import page.
    /// </summary>
    public class MainPageViewModel : VMBase
    {
        private ObservableCollection<DeviceDetailModel> _listDeviceName;
        public ObservableCollection<DeviceDetailModel> ListDeviceName
        {
            get { return _listDeviceName; }
            set { _listDeviceName = value; OnPropertyChanged(nameof(ListDeviceName)); }
        }

        private DeviceDetailModel _selectedDevice;
        public DeviceDetailModel SelectedDevice
        {
            get { return _selectedDevice; }
            set { _selectedDevice = value; OnPropertyChanged(nameof(SelectedDevice)); }
        }

        private bool _isProgressVisible;
        public bool IsProgressVisible
        {
            get { return _isProgressVisible; }
            set { _isProgressVisible = value; OnPropertyChanged(nameof(IsProgressVisible)); }
        }

        private bool _isListVisible;
        public bool IsListVisible
        {
            get { return _isListVisible; }
            set { _isListVisible = value; OnPropertyChanged(nameof(IsListVisible)); }
        }

        private bool _isConnected;
        public bool IsConnected
        {
            get { return _isConnected; }
            set { _isConnected = value; OnPropertyChanged(nameof(IsConnected)); }
        }

        private bool _isDisconnectVisible;
        public bool IsDisconnectVisible
        {
            get { return _isDisconnectVisible; }
            set { _isDisconnectVisible = value; OnPropertyChanged(nameof(IsDisconnectVisible)); }
        }

        public bool IsBluetoothOn => CommunicationController.Instance.IsBluetoothOn;

        public ICommand TurnBTOnCommand { get; private set; }
        public ICommand GetDevicesCommand { get; private set; }
        public ICommand DisconnectCommand { get; private set; }

        public MainPageViewModel()
        {
            TurnBTOnCommand = new Command(TurnOnBluetooth);
            GetDevicesCommand = new Command(GetAllDevices);
            DisconnectCommand = new Command(() =>
            {
                CancelScan();
                UnInitializeConnection();
            });
        }

        public async void TurnOnBluetooth()
        {
            string message = await CommunicationController.Instance.TurnOnBluetooth();
            if (!string.IsNullOrEmpty(message))
            {
                UIMessageController.DisplayCustomAlert(message);
            }
        }

        public void GetAllDevices()
        {
            IsProgressVisible = true;
            string error = CommunicationController.Instance.GetAllTALRARELDevices((sender, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ListDeviceName = new ObservableCollection<DeviceDetailModel>((e as DeviceListModel)?.DeviceNameList ?? new List<DeviceDetailModel>());
                    IsListVisible = true;
                    IsProgressVisible = false;
                });
            });
            if (!string.IsNullOrEmpty(error))
            {
                IsProgressVisible = false;
                UIMessageController.DisplayCustomAlert(error);
            }
        }

        /// <summary>
        /// Connects to SelectedDevice; "Live Data" and "Disconnect" show once the live parameters
        /// are loaded, and a cancelled scan (CancelScan) just hides the progress.
        /// </summary>
        public async void ConnectOnTap()
        {
            IsProgressVisible = true;
            if (!await Task.Run(() => BluetoothConnectionPageViewModel.ConnectAndReadNetwork(SelectedDevice, ListDeviceName)))
            {
                Disconnect();
                Device.BeginInvokeOnMainThread(() => IsProgressVisible = false);
                UIMessageController.DisplayCustomAlert("Unable to connect to " + SelectedDevice?.DeviceName);
                return;
            }
            await Task.Run(() => LiveDataController.Instance.GetParamsForLiveData((sender, e) =>
            {
                bool isLoaded = (e as GenericDataModel)?.Response is true;
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsConnected = isLoaded;
                    IsDisconnectVisible = isLoaded;
                    IsProgressVisible = false;
                });
            }));
        }

        public void CancelScan()
        {
            LiveDataController.Instance.CancelScan();
            CommunicationController.Instance.CancelScan();
            IsProgressVisible = false;
        }

        public void StartLiveData()
        {
            LiveDataController.Instance.IsBusy = false;
        }

        public void ImportDataFromExoDevice()
        {
            if (!IsDeviceConnected)
            {
                UIMessageController.DisplayCustomAlert("Please connect to a device first.");
                return;
            }
            Utility.Instance.IsImportData = true;
            PushPageToMasterDetail(new ImportFileListView());
        }

        public void UnInitializeConnection()
        {
            if (IsDeviceConnected)
            {
                Disconnect();
            }
            IsConnected = false;
            IsDisconnectVisible = false;
        }
    }
}
