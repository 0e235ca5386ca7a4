/*
 * Drives the factory-reset and calibrate actions for one parameter of a device. Both commands
 * first ask CalibrationManager whether a sonde is reachable and, if one is, read its deployment
 * status. An active deployment must be stopped, after the user agrees, before either action
 * continues. Factory reset then asks for confirmation and opens the notes page with the device and
 * parameter, while calibrate opens the sensor's calibration page. OnAppearing must run before
 * either action, because it fills DeviceDetail from the latest device data.
 */
using VelvoLio.CalibrationEngine;
using VelvoLio.CalibrationInterface;
using VelvoLio.Common;
using VelvoLio.Controller.Functionality;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models.Domain.Common;
using VelvoLio.Shared.Pages.Calibration;
using VelvoLio.Shared.ViewModels.DataModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace VelvoLio.Shared.ViewModels.Calibration
{
    public class CalibrateParameterDetailPageViewModel : CalibrateBaseViewModel
    {
        private CalibrationManager _calibrationManager;
        /// <summary>
        /// The device passed to the constructor. It is used only as the key for fetching the latest
        /// details in OnAppearing; bound views and navigation use DeviceDetail instead.
        /// </summary>
        private IDeviceDetail deviceDetail;

        private IDeviceDetail _deviceDetail;
        public IDeviceDetail DeviceDetail
        {
            get { return _deviceDetail; }
            set
            {
                _deviceDetail = value;
                OnPropertyChanged(nameof(DeviceDetail));
            }
        }
        public ICommand FactoryResetCommand { get; private set; }
        public ICommand CalibrateCommand { get; private set; }

        public CalibrateParameterDetailPageViewModel(IDeviceDetail deviceDetail)
        {
            this.deviceDetail = deviceDetail;
            FactoryResetCommand = new Command<IDeviceParameter>(OnFactoryResetExecuted);
            CalibrateCommand = new Command<IDeviceParameter>(OnCalibrateCommandExecuted);
            _calibrationManager = CalibrationManager.Instance;
        }

        #region Implementation
        /// <summary>
        /// When no sonde is available, the deployment check is skipped and the reset goes straight
        /// to the confirmation prompt.
        /// </summary>
        private async void OnFactoryResetExecuted(IDeviceParameter deviceParameter)
        {
            byte[] sondeAddress;

            if (_calibrationManager.IsSondeAvailable(out sondeAddress))
            {
                IsLoading = true;
                // IsLoading is set around the status query so that the page shows progress while
                // the device answers.
                SondeDeploymentStatus deploymentStatus = await _calibrationManager.GetSondeDeploymentStatus(sondeAddress);
                IsLoading = false;
                if (deploymentStatus == SondeDeploymentStatus.Deploying)
                {
                    // If the user cancels the stop-deployment prompt, nothing further happens.
                    if (await DisplaySondeDeploymentStopAlert("Can't Factory Reset Calibration"))
                    {
                        if (await StopDeployment(sondeAddress))
                        {
                            await FactoryCalibrate(deviceParameter);
                        }
                        else
                            DisplayStopDeploymentFailedAlert();
                    }
                }
                else if (deploymentStatus == SondeDeploymentStatus.NotDeploying)
                {
                    await FactoryCalibrate(deviceParameter);
                }
                else
                {
                    // Reached for any status other than Deploying or NotDeploying.
                    DisplayDeploymentStatusFailedAlert();
                }
            }
            else
            {
                await FactoryCalibrate(deviceParameter);
            }
        }

        /// <summary>
        /// The confirmation dialog gates navigation, so answering No leaves the page unchanged.
        /// </summary>
        private async Task FactoryCalibrate(IDeviceParameter deviceParameter)
        {
            bool result = await Application.Current.MainPage.DisplayAlert(string.Empty, "Factory calibrate will erase all previous data. \nAre you sure you want to factory calibrate?", "Yes", "No");
            if (result)
            {
                await NavigateToNotesPage(deviceParameter);
            }
        }

        /// <summary>
        /// Assumes the main page is a BralevoMasterDetailPage and that AddNotePage binds an
        /// AddNotePageViewModel; if either cast yields null, the next member access throws.
        /// </summary>
        private async Task NavigateToNotesPage(IDeviceParameter deviceParameter)
        {
            AddNotePage addNotePage = new AddNotePage();
            AddNotePageViewModel addNotePageViewModel = addNotePage.BindingContext as AddNotePageViewModel;
            addNotePageViewModel.DeviceDetail = DeviceDetail;
            addNotePageViewModel.DeviceParameter = deviceParameter;
            var detailPage = Application.Current.MainPage as VelvoLio.Shared.Pages.Menu.BralevoMasterDetailPage;
            await detailPage.Detail.Navigation.PushAsync(addNotePage);
        }

        /// <summary>
        /// Wraps the manager call in IsLoading and returns its success flag; callers show a failure
        /// alert when it is false.
        /// </summary>
        private async Task<bool> StopDeployment(byte[] _sondeAddress)
        {
            IsLoading = true;
            bool result = await _calibrationManager.StopDeployment(_sondeAddress);
            IsLoading = false;
            return result;
        }

        /// <summary>
        /// Unlike factory reset, nothing happens when no sonde is available, and IsLoading is not
        /// set during the status query.
        /// </summary>
        private async void OnCalibrateCommandExecuted(IDeviceParameter deviceParameter)
        {
            byte[] sondeAddress;

            if (_calibrationManager.IsSondeAvailable(out sondeAddress))
            {
                SondeDeploymentStatus deploymentStatus = await _calibrationManager.GetSondeDeploymentStatus(sondeAddress);

                switch (deploymentStatus)
                {
                    case SondeDeploymentStatus.Deploying:

                        if (await DisplaySondeDeploymentStopAlert("Calibration Unavailable"))
                        {
                            if (await StopDeployment(sondeAddress))
                            {
                                StartCaibration();
                            }
                            else
                                DisplayStopDeploymentFailedAlert();
                        }
                        break;

                    case SondeDeploymentStatus.NotDeploying:

                        StartCaibration();
                        break;

                    // Matches only the enum's default (zero) value; any other status leaves the
                    // switch without an alert.
                    case default(SondeDeploymentStatus):

                        DisplayDeploymentStatusFailedAlert();
                        break;
                }
            }
        }

        /// <summary>
        /// Forces the port of the four depth-measurement device types to "D" and returns the same
        /// object it changed. Other device types pass through untouched.
        /// </summary>
        private IDeviceDetail UpdateDepthSensorPort(IDeviceDetail filterDevice)
        {
            if (filterDevice.DeviceType == HardwareType.DEPTH_MEASUREMENT_DEVICE ||
                  filterDevice.DeviceType == HardwareType.DEPTH_MEASUREMENT_DEVICE_V2 ||
                  filterDevice.DeviceType == HardwareType.DEPTH_MEASUREMENT_DEVICE_ZERO_ALTITUDE ||
                  filterDevice.DeviceType == HardwareType.DEPTH_MEASUREMENT_DEVICE_ZERO_ALTITUDE_V2)
            {
                filterDevice.PortNumber = "D";
            }
            return filterDevice;
        }

        private async Task<bool> DisplaySondeDeploymentStopAlert(string title)
        {
            // Returns true when the user picks "Stop Deployment" and false on "Cancel"; only the
            // title differs between callers.
            return await Application.Current.MainPage.DisplayAlert(title, "A deployment is active. It must be stopped before proceeding with calibration.", "Stop Deployment", "Cancel");
        }

        private void DisplayStopDeploymentFailedAlert()
        {
            UIMessageController.DisplayAlert("Stop Deployment", "Failed to Stop Deployment", "OK");
        }

        private void DisplayDeploymentStatusFailedAlert()
        {
            UIMessageController.DisplayAlert("Deployment", "Failed to get Deployment status", "OK");
        }

        /// <summary>
        /// Opens the calibration page of the device this parameter belongs to.
        /// </summary>
        private async void StartCaibration()
        {
            // First throws InvalidOperationException if no device in the network has
            // DeviceDetail's address. Because this method is async void, the command caller can't
            // catch that exception.
            var sensor = ApplicationState.Instance.DeviceNetwork.First(device => device.IsSameAddress(DeviceDetail.YSIPAddress));
            var detailPage = Application.Current.MainPage as VelvoLio.Shared.Pages.Menu.BralevoMasterDetailPage;
            await detailPage.Detail.Navigation.PushAsync(CalibrationMainPage.SensorPage(sensor));
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Refreshes DeviceDetail each time the page appears, so the commands act on current device
        /// data.
        /// </summary>
        public override void OnAppearing()
        {
            IsLoading = true;

            // Uses the constructor's device as the lookup key.
            var latestUpdatedDevice = _calibrationManager.GetLatestDeviceDetail(deviceDetail);
            DeviceDetail = UpdateDepthSensorPort(latestUpdatedDevice);
            IsLoading = false;
        }

        #endregion

    }
}
