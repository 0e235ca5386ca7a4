/*
 * Backs the master page. It holds the navigation menu, the user name, the app version, and a
 * footer of status texts and icon names describing the connected device. The constructor builds
 * the menu, formats the version and picks the user name. After that, callers refresh the footer
 * with UpdateFooterInfo for the parts that need no await, UpdateBatteryAndMemory for the two
 * awaited device reads, or UpdateFooterStatus for everything. Each footer updater checks
 * IsDeviceConnected itself and falls back to N/A text and a neutral icon when there is no device.
 * The contact helpers open the platform email composer or phone dialer and report failures with a
 * toast.
 */
using VelvoLio.CalibrationInterface;
using VelvoLio.Common;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Interface;
using VelvoLio.Localization;
using VelvoLio.Models.Domain;
using VelvoLio.Models.Menu;
using VelvoLio.Models.Domain.Enums;
using VelvoLio.Models.ResponseModels;
using VelvoLio.Shared.Helpers;
using VelvoLio.Shared.ViewModels.DataModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using VelvoLio.Shared.ViewModels;

namespace VelvoLio.Shared.ViewModels.Menu
{
    public class MasterPageViewModel : VMBase
    {
        /// <summary>
        /// This is the placeholder for any footer value that cannot be read. UpdateMemoryStatus
        /// also compares the device's answer against it.
        /// </summary>
        private const string constStringNA = "N/A";
        private const string constStringNotConnected = "Not Connected";

        #region EXO Information
        /// <summary>
        /// This is the shared singleton taken in the constructor. Both awaited reads, battery
        /// capacity and memory percentage, go through it.
        /// </summary>
        ExoInformation _exoInformation;
        #endregion

        #region State Properties
        private ObservableCollection<MenuHeader> _menuItems;
        /// <summary>
        /// The setter raises no change notification, so a collection assigned after a view has
        /// bound will not reach that view. To change the menu, edit the existing collection
        /// instead, since it is observable.
        /// </summary>
        public ObservableCollection<MenuHeader> MenuItems
        {
            get
            {
                return _menuItems;
            }
            set
            {
                this._menuItems = value;
            }
        }

        /// <summary>
        /// These field defaults describe a disconnected device, so the footer reads correctly
        /// before any update method has run.
        /// </summary>
        private string deviceTypeSerialNumber = constStringNotConnected;
        public string DeviceTypeSerialNumber
        {
            get
            {
                return this.deviceTypeSerialNumber;
            }
            set
            {
                this.deviceTypeSerialNumber = value;
                OnPropertyChanged(nameof(DeviceTypeSerialNumber));
            }
        }

        /// <summary>
        /// The battery, memory and QC properties hold image file names chosen by Utils, not
        /// numbers.
        /// </summary>
        private string batteryCapacity = "battery0.png";
        public string BatteryCapacity
        {
            get
            {
                return this.batteryCapacity;
            }
            set
            {
                this.batteryCapacity = value;
                OnPropertyChanged(nameof(BatteryCapacity));
            }
        }

        private string memoryStatus = "sdgrey.png";
        public string MemoryStatus
        {
            get
            {
                return this.memoryStatus;
            }
            set
            {
                this.memoryStatus = value;
                OnPropertyChanged(nameof(MemoryStatus));
            }
        }

        private string qcStatus = "SmartQCUnknown.png";
        public string QCStatus
        {
            get
            {
                return this.qcStatus;
            }
            set
            {
                this.qcStatus = value;
                OnPropertyChanged(nameof(QCStatus));
            }
        }

        private string batteryPercentage = constStringNA;
        public string BatteryPercentage
        {
            get
            {
                return this.batteryPercentage;
            }
            set
            {
                this.batteryPercentage = value;
                OnPropertyChanged(nameof(BatteryPercentage));
            }
        }

        private string _userName;
        public string UserName
        {
            get
            {
                return this._userName;
            }
            set
            {
                this._userName = value;
                OnPropertyChanged(nameof(UserName));
            }
        }


        private string qcText = constStringNA;
        public string QCText
        {
            get
            {
                return this.qcText;
            }
            set
            {
                this.qcText = value;
                OnPropertyChanged(nameof(QCText));
            }
        }

        private string memory = constStringNA;
        public string Memory
        {
            get
            {
                return this.memory;
            }
            set
            {
                this.memory = value;
                OnPropertyChanged(nameof(Memory));
            }
        }

        private string _deployedStatus = constStringNA;
        public string DeployedStatus
        {
            get
            {
                return this._deployedStatus;
            }
            set
            {
                this._deployedStatus = value;
                OnPropertyChanged(nameof(DeployedStatus));
            }
        }

        private string _deployedIcon = "icon_deployment_idle_unknown";
        public string DeployedIcon
        {
            get
            {
                return this._deployedIcon;
            }
            set
            {
                this._deployedIcon = value;
                OnPropertyChanged(nameof(DeployedIcon));
            }
        }

        private string _appVersion;
        public string AppVersion
        {
            get
            {
                return this._appVersion;
            }
            set
            {
                this._appVersion = value;
                OnPropertyChanged(nameof(AppVersion));
            }
        }

        private bool _isConnected;
        public bool IsConnected
        {
            get
            {
                return _isConnected;
            }
            set
            {
                _isConnected = value;
                OnPropertyChanged(nameof(IsConnected));
            }
        }
        #endregion

        /// <summary>
        /// Nothing here talks to the device. The footer keeps its defaults until one of the update
        /// methods is called.
        /// </summary>
        public MasterPageViewModel()
        {
            _exoInformation = ExoInformation.Instance;
            GenerateMenuItems();
            AppVersion = VersionTracking.CurrentVersion + " (" + VersionTracking.CurrentBuild + ")";
            this.GetLoggedInUserName();
        }

        /// <summary>
        /// Wraps the single address in a list and sends with a fixed subject and body. Because the
        /// method is async void, callers cannot await it; failures are handled inside SendEmail
        /// through toasts.
        /// </summary>
        public async void SendEmailFunction(string SupportEmail)
        {
            List<string> email = new List<string>();
            email.Add(SupportEmail);
            string subject = "TALRAREL Support";
            string body = "Support from Bralevo";
            await SendEmail(subject, body, email);
        }

        private async Task SendEmail(string subject, string body, List<string> recipients)
        {
            try
            {
                var message = new EmailMessage
                {
                    Subject = subject,
                    Body = body,
                    To = recipients,
                };
                // This opens the platform composer, and the user still has to send the message. An
                // unsupported device gets its own toast, and any other failure gets a generic one.
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException)
            {
                // Email is not supported on this device
                DependencyService.Get<IMessage>().ShowToastMessage("Email is not supported on this device");
            }
            catch (Exception)
            {
                // Some other exception occurred
                DependencyService.Get<IMessage>().ShowToastMessage("Something went wrong");
            }
        }

        /// <summary>
        /// A null or blank number ends here with no message. Other failures show a toast, as
        /// SendEmail does.
        /// </summary>
        public void PlacePhoneCall(string phoneNumber)
        {
            try
            {
                PhoneDialer.Open(phoneNumber);
            }
            catch (ArgumentNullException)
            {
                // Number was null or white space
            }
            catch (FeatureNotSupportedException)
            {
                // Phone Dialer is not supported on this device.
                DependencyService.Get<IMessage>().ShowToastMessage("Calling is not supported on this device");
            }
            catch (Exception)
            {
                // Other error has occurred.
                DependencyService.Get<IMessage>().ShowToastMessage("Something went wrong");
            }
        }

        /// <summary>
        /// When a device is connected but GetRootDevice returns null, the text keeps its previous
        /// value rather than being reset. For example, serial 12345 gives "&lt;display type&gt; |
        /// Serial No. 12345".
        /// </summary>
        public void UpdateDeviceSerialNumber()
        {
            if (IsDeviceConnected)
            {
                var device = ApplicationState.Instance.GetRootDevice();
                if (device != null)
                {
                    DeviceTypeSerialNumber = $"{ApplicationState.Instance.RootDeviceTypeForDisplay()} | Serial No. {device.SerialNumber}";
                }
            }
            else
            {
                DeviceTypeSerialNumber = constStringNotConnected;
            }
        }
        
        /// <summary>
        /// The synchronous parts run between the two awaited reads, battery first and memory last.
        /// IsBusy is set to true before the reads and is still true on return, so clearing it falls
        /// to the caller.
        /// </summary>
        public async Task UpdateFooterStatus()
        {
            LiveDataController.Instance.IsBusy = true;

            UpdateConnectionStatus();
            UpdateDeviceSerialNumber();
            await UpdateBatteryStatus();
            UpdateQCStatus();
            UpdateDeploymentStatus();
            await UpdateMemoryStatus();           
        }

        /// <summary>
        /// Touches only values derived from connection state and ApplicationState, so it needs no
        /// await and leaves battery and memory as they were.
        /// </summary>
        public void UpdateFooterInfo()
        {
            UpdateConnectionStatus();
            UpdateDeviceSerialNumber();
            UpdateQCStatus();
            UpdateDeploymentStatus();
        }

        /// <summary>
        /// Refreshes only the two values that require awaiting the device. Live data pauses while
        /// it runs.
        /// </summary>
        public async Task UpdateBatteryAndMemory()
        {
            LiveDataController.Instance.IsBusy = true;
            await UpdateBatteryStatus();
            await UpdateMemoryStatus();
            LiveDataController.Instance.IsBusy = false;
        }

        #region Update Call properties
        /// <summary>
        /// Copies the connection flag into a bindable property so the view is notified of the
        /// change.
        /// </summary>
        private void UpdateConnectionStatus()
        {
            IsConnected = IsDeviceConnected;
        }

        private void GenerateMenuItems()
        {
            MenuItems = new MasterPageMenuItems().GetMenuItems();
        }

        /// <summary>
        /// On the first launch after install or update, the stored name is used whatever the login
        /// setting. Later, the stored name is shown only when RequireUserLogin is true; otherwise a
        /// fixed default is shown. A missing key yields an empty string.
        /// </summary>
        private void GetLoggedInUserName()
        {
            if(VersionTracking.IsFirstLaunchForCurrentBuild)
            {
                UserName = Preferences.Get("LoggedinUserName", string.Empty);
            }
            else
            {
                if (Preferences.Get("RequireUserLogin", false))
                {
                    UserName = Preferences.Get("LoggedinUserName", string.Empty);
                }
                else
                {
                    UserName = "Default User";
                }
            }
        }
        #endregion

        #region Footer Updation
        /// <summary>
        /// For example, a capacity of "85" gives "85%" and the icon for 85. If the string does not
        /// parse, TryParse leaves 0 and the empty-battery icon is chosen, while the text still
        /// shows the raw string followed by a percent sign.
        /// </summary>
        private async Task UpdateBatteryStatus()
        {
            if (!IsDeviceConnected)
            {
                BatteryPercentage = constStringNA;
                BatteryCapacity = Utils.Instance.GetBatteryIcon(0);
                return;
            }

            var batteryCapacity = await _exoInformation.GetBatteryCapacity();
            BatteryPercentage = $"{batteryCapacity}{"%"}";
            float.TryParse(batteryCapacity, out var batValue);
            BatteryCapacity = Utils.Instance.GetBatteryIcon(batValue);
        }

        /// <summary>
        /// Unknown, whether from disconnection or reported by the device, shows N/A. Any other
        /// value shows a fixed label. The icon is always chosen from the QC value itself.
        /// </summary>
        private void UpdateQCStatus()
        {
            var qcValue = QCValue.Unknown;
            if (IsDeviceConnected)
            {
                qcValue = ApplicationState.Instance.GetQcForDevices();
            }
            QCText = (qcValue == QCValue.Unknown) ? constStringNA : "SmartQC";
            QCStatus = Utils.Instance.GetQcScoreIcon(qcValue);
        }
        
        /// <summary>
        /// Memory is read only when a device is connected and the root device is a sonde. The icon
        /// helper receives the raw answer, which may be N/A or null, not the formatted text. For
        /// example, "42" gives Memory "42%".
        /// </summary>
        private async Task UpdateMemoryStatus()
        {
            var memoryUsage = constStringNA;

            if (IsDeviceConnected && ApplicationState.Instance.IsSondeRootDevice())
            {
                memoryUsage = await _exoInformation.GetMemoryPercentage();
            }

            if (memoryUsage == constStringNA || memoryUsage == null)
            {
                Memory = constStringNA;
            }
            else
            {
                Memory = memoryUsage + "%";
            }

            MemoryStatus = Utils.Instance.GetMemoryIcon(memoryUsage);
        }

        /// <summary>
        /// DeepIdle is also the not-connected default, so a sonde that really is in deep idle also
        /// shows N/A. Other states show their enum name, and the icon is always chosen from the
        /// status value.
        /// </summary>
        private void UpdateDeploymentStatus()
        {
            var deployedStatus = SondeDeploymentStatus.DeepIdle;
            if (IsDeviceConnected && ApplicationState.Instance.IsSondeRootDevice())
            {
                deployedStatus = ApplicationState.Instance.GetSondeDeploymentStatus();
            }

            DeployedStatus = deployedStatus == SondeDeploymentStatus.DeepIdle ? constStringNA : deployedStatus.ToString();
            DeployedIcon = Utils.Instance.GetDeployedIcon(deployedStatus);
        }
        #endregion

    }
}
