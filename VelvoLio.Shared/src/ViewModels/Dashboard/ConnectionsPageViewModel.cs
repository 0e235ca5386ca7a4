/*
 * Shows the connected instrument's details (model image, serial number, instrument ID, firmware,
 * battery, memory, QC and deployment state) and offers commands to disconnect or open the live
 * data page. Constructing the view model flags LiveDataController as busy, wires both commands and
 * starts FetchDeviceDetails. That fetch reads identity values from ApplicationState, awaits
 * battery and memory values from ExoInformation on a background task, and turns each raw value
 * into display text plus an icon name through Utils. The image-name properties keep their initial
 * defaults until the fetch replaces them.
 */
using VelvoLio.Common;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models.RequestModels;
using VelvoLio.Models.ResponseModels;
using VelvoLio.Shared.Helpers;
using VelvoLio.Shared.Pages.Login;
using VelvoLio.Shared.ViewModels.DataModels;
using VelvoLio.Shared.ViewModels.Menu;
using System;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using VelvoLio.Controller;

namespace VelvoLio.Shared.ViewModels.Dashboard
{
    public class ConnectionsPageViewModel:VMBase
    {
        /// <summary>
        /// Display text for values that do not apply or were not returned, for example memory and
        /// deployment status on a root device that is not a sonde.
        /// </summary>
        private const string constStringNA = "N/A";
        string _deviceTypeName;
        public string DeviceTypeName
        {
            get { return _deviceTypeName; }
            set { _deviceTypeName = value; OnPropertyChanged("DeviceTypeName"); }
        }

        string _serialNumber;
        public string SerialNumber
        {
            get { return _serialNumber; }
            set { _serialNumber = value; OnPropertyChanged("SerialNumber"); }
        }

        string _instrumentID;
        public string InstrumentID
        {
            get { return _instrumentID; }
            set { _instrumentID = value; OnPropertyChanged("InstrumentID"); }
        }

        string _firmwareVersion;
        public string FirmwareVersion
        {
            get { return _firmwareVersion; }
            set { _firmwareVersion = value; OnPropertyChanged("FirmwareVersion"); }
        }


        /// <summary>
        /// Starts as the empty-battery icon and is only replaced by SetBatteryImage when a
        /// non-empty capacity string comes back.
        /// </summary>
        private string _batteryCapacity = "battery0.png";
        public string BatteryCapacity
        {
            get { return _batteryCapacity; }
            set { _batteryCapacity = value; OnPropertyChanged("BatteryCapacity"); }
        }

        private string _memoryStatus = "sdgrey.png";
        public string MemoryStatus
        {
            get { return _memoryStatus; }
            set { _memoryStatus = value; OnPropertyChanged("MemoryStatus"); }
        }

        string _qcStatus = "SmartQCUnknown.png";
        public string QCStatus
        {
            get { return _qcStatus; }
            set { _qcStatus = value; OnPropertyChanged("QCStatus"); }
        }



        string _batteryPercentage;
        public string BatteryPercentage
        {
            get { return _batteryPercentage; }

            set { _batteryPercentage = value; OnPropertyChanged("BatteryPercentage"); }
        }
        string deviceImage;
        public string DeviceImage
        {
            get { return deviceImage; }

            set { deviceImage = value; OnPropertyChanged("DeviceImage"); }
        }
        string _memory;
        public string Memory
        {
            get { return _memory; }
            set { _memory = value; OnPropertyChanged("Memory"); }
        }

        string deploymentStatus;
        public string DeploymentStatus
        {
            get { return deploymentStatus; }
            set { deploymentStatus = value; OnPropertyChanged("DeploymentStatus"); }
        }

        string _deployedIcon = "icon_deployment_idle_unknown";
        public string DeployedIcon
        {
            get { return _deployedIcon; }
            set { _deployedIcon = value; OnPropertyChanged("DeployedIcon"); }
        }

        public ICommand DisconnectCommand { private set; get; }
        public ICommand LiveDataCommand { private set; get; }

        #region Constructor
        /// <summary>
        /// The busy flag is set before the fetch starts. FetchDeviceDetails sets it again inside
        /// its background task.
        /// </summary>
        public ConnectionsPageViewModel()
        {
            //Stop any existing polling
            LiveDataController.Instance.IsBusy = true;

            DisconnectCommand = new Command(OnDisconnectCommandExecuted);
            LiveDataCommand = new Command(OnLiveDataCommandExecuted);

            FetchDeviceDetails();
        }
        #endregion


        #region Methods        

        /// <summary>
        /// Property setters run on the background task, so every OnPropertyChanged is raised from
        /// that thread. The task is not awaited, so the constructor returns before any value is
        /// filled in.
        /// </summary>
        private void FetchDeviceDetails()
        {
            Utils.Instance.StartLoader();
            // Runs off the calling thread. The loader started above is stopped after the last
            // value is set, or when the fetch ends early.
            Task.Run(async () =>
            {
                try
                {
                    LiveDataController.Instance.IsBusy = true;

                    // An unmatched root device type yields an empty image name.
                    DeviceImage = GetDeviceImage();

                    // No device once a lost link has reset the state (the live page still offers this page).
                    AddressDataParamListModel device = ApplicationState.Instance.GetRootDevice();
                    DeviceTypeName = ApplicationState.Instance.RootDeviceTypeForDisplay().ToString();
                    SerialNumber = device?.SerialNumber;

                    InstrumentID = device?.InstrumentId;
                    FirmwareVersion = device?.FirmwareVersion;

                    ExoInformation exoInformation = ExoInformation.Instance;

                    // The raw string is kept without "%" so SetBatteryImage can parse it as a
                    // number. For example "85" is displayed as "85%".
                    string batteryPercentage = await exoInformation.GetBatteryCapacity();
                    BatteryPercentage = string.Format("{0}{1}", batteryPercentage, "%");

                    SetBatteryImage(batteryPercentage);

                    QCStatus = Utils.Instance.GetQcScoreIcon(ApplicationState.Instance.GetQcForDevices());
                    // IDLE is the fallback for devices that are not sondes, so they show "N/A" and
                    // the IDLE deployment icon.
                    SondeDeploymentStatus deploymentStatus = SondeDeploymentStatus.IDLE;

                    if (ApplicationState.Instance.IsSondeRootDevice())
                    {
                        deploymentStatus = ApplicationState.Instance.GetSondeDeploymentStatus();
                    }

                    DeploymentStatus = deploymentStatus == SondeDeploymentStatus.IDLE ? constStringNA : deploymentStatus.ToString();

                    DeployedIcon = Utils.Instance.GetDeployedIcon(deploymentStatus);

                    // Only a sonde root device is asked for memory. Every other device keeps
                    // "N/A".
                    string memory = constStringNA;

                    if (ApplicationState.Instance.IsSondeRootDevice())
                    {
                        memory = await exoInformation.GetMemoryPercentage();
                    }
                    // A null or "N/A" result is shown as "N/A". Anything else gets a percent sign,
                    // so "40" becomes "40%". SetMemorySatus still receives the raw value, which
                    // may be null or "N/A".
                    if (memory == constStringNA || memory == null)
                    {
                        Memory = constStringNA;
                    }
                    else
                    {
                        Memory = string.Concat(memory, "%");
                    }
                    SetMemorySatus(memory);
                }
                finally
                {
                    Utils.Instance.StopLoader();
                }

            });

        }

        /// <summary>
        /// Maps the displayed root device type to an image resource name. EXOWIPER maps to "exo_2"
        /// and EXOSONDE maps to "exo_1".
        /// </summary>
        private string GetDeviceImage()
        {
            switch (ApplicationState.Instance.RootDeviceTypeForDisplay())
            {
                case DeviceType.EXO2    :  return "exo_go";
                case DeviceType.EXO3: return "exo_3";
                case DeviceType.EXOWIPER: return "exo_2";
                case DeviceType.EXOSONDE   : return "exo_1";
                default: return "";
            }
        }

        /// <summary>
        /// Any running scan is cancelled before the link is dropped. The master page's footer is
        /// refreshed and awaited before the Bluetooth connection page is pushed. That page is
        /// constructed with true.
        /// </summary>
        async void OnDisconnectCommandExecuted()
        {
            CommunicationController.Instance.CancelScan();
            Disconnect();
            await ((Application.Current.MainPage.BindingContext as MasterPageViewModel).UpdateFooterStatus());
            PushPageToMasterDetail(new BluetoothConnectionPage(true));
        }

        void OnLiveDataCommandExecuted()
        {
            PushPageToMasterDetail(new LiveDataCollapsedStatus());
        }

        /// <summary>
        /// An empty or null capacity leaves the current icon unchanged. A string that does not
        /// parse as a number becomes 0, which selects the icon Utils gives for zero capacity.
        /// </summary>
        private void SetBatteryImage(string batteryCapacity)
        {
            if (string.IsNullOrEmpty(batteryCapacity))
            {
                return;
            }
            float capacity;
            float.TryParse(batteryCapacity, out capacity);

            BatteryCapacity = Utils.Instance.GetBatteryIcon(capacity);
        }

        private void SetMemorySatus(string memory)
        {
            MemoryStatus = Utils.Instance.GetMemoryIcon(memory);
        }
        #endregion
    }
}
