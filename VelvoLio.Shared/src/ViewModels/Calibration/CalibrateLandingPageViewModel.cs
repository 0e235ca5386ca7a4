/*
 * When the page appears, this view model loads the devices that can be calibrated and publishes
 * them as the bindable DeviceDetails list. It first waits for the device network's hardware models
 * and then asks the calibration manager for calibration details. From a successful result it keeps
 * only devices with calibratable parameters and sets port "D" on the listed depth sensor types.
 * IsLoading is true during the fetch, and an alert is shown if no devices result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelvoLio.Common;
using VelvoLio.CalibrationEngine;
using System.Collections.ObjectModel;
using VelvoLio.Models;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models.ResponseModels;
using VelvoLio.CalibrationInterface;
using VelvoLio.Controller.Functionality;
using VelvoLio.Models.Domain.Common;
using VelvoLio.Shared.ViewModels.DataModels;

namespace VelvoLio.Shared.ViewModels.Calibration
{
    public class CalibrateLandingPageViewModel : CalibrateBaseViewModel
    {
        private CalibrationManager _calibrationManager;
        private ObservableCollection<IDeviceDetail> _deviceDetails;

        /// <summary>
        /// Constructor
        /// </summary>
        public CalibrateLandingPageViewModel()
        {
            // The live data controller is marked busy as soon as the view model is built, before
            // any fetch starts.
            LiveDataController.Instance.IsBusy = true;
            _calibrationManager = CalibrationManager.Instance;
        }


        /// <summary>
        /// Gets the calibratable devices
        /// </summary>
        /// <returns></returns>
        private async Task GetCalibrateDevices()
        {
            try
            {
                IsLoading = true;
                // The details request runs after this wait returns, whether or not every model
                // arrived in time.
                await CheckForHardwareType(ApplicationState.Instance.DeviceNetwork);
                var executionResult = await _calibrationManager.GetCalibrationDetails(ApplicationState.Instance.DeviceNetwork);
                // On a failed status, DeviceDetails keeps whatever value it had, possibly null,
                // and the empty check below decides whether to alert.
                if (executionResult.ExecutionStatus)
                {
                    // The `as` cast yields null when Value is not an IList, which FilterSensors
                    // turns into an empty sequence.
                    var devices = executionResult.Value as IList<IDeviceDetail>;
                    var filterDevices = FilterSensors(devices);
                    var updatedDepthDevices = UpdateDepthSensorPort(filterDevices);
                    ApplySensorsAppSettings();
                    DeviceDetails = new ObservableCollection<IDeviceDetail>(updatedDepthDevices);
                }
            }
            finally
            {
                IsLoading = false;
            }
            // This sits outside the finally block, so an exception from the fetch resets IsLoading
            // but skips this check.
            DisplayErrorIfDataEmpty();
        }

        private void ApplySensorsAppSettings()
        {
        }

        private IEnumerable<IDeviceDetail> UpdateDepthSensorPort(IEnumerable<IDeviceDetail> filterDevices)
        {
            // The input is a deferred Where query, so it runs again when the ObservableCollection
            // copies the returned sequence; setting the port on the same objects a second time
            // changes nothing.
            foreach (var device in filterDevices)
            {
                if (device.DeviceType == HardwareType.Depth_4add4B_V1_0 ||
                    device.DeviceType == HardwareType.Depth_4add4B_V1_2 ||
                    device.DeviceType == HardwareType.Depth_6add16B_V1_0 ||
                    device.DeviceType == HardwareType.Depth_6add16B_V1_2)
                {
                    device.PortNumber = "D";
                }
            }
            return filterDevices;
        }

        /// <summary>
        /// Remove the sensor from the calibrate list which is not calibrateble.
        /// </summary>
        /// <param name="devices"></param>
        /// <returns></returns>
        private IEnumerable<IDeviceDetail> FilterSensors(IList<IDeviceDetail> devices)
        {
            // A null list yields an empty sequence, so the port update has nothing to enumerate.
            if (devices == null)
                return Enumerable.Empty<IDeviceDetail>();
            // A device with an empty but non-null CalibratableParameters is still kept.
            return devices.Where(p => p.CalibratableParameters != null);
        }

        ///Display alert if device list empty.
        private void DisplayErrorIfDataEmpty()
        {
            if (DeviceDetails == null || DeviceDetails.Count == 0)
                UIMessageController.DisplayAlert("ALERT", "Data is not available at this time.", "OK");
        }

        public ObservableCollection<IDeviceDetail> DeviceDetails
        {
            get
            {
                return _deviceDetails;
            }
            set
            {
                _deviceDetails = value;
                // Notification fires on every assignment, even when the same collection instance
                // is set again.
                OnPropertyChanged("DeviceDetails");
            }
        }

        /// <summary>
        /// Waiting to retrieve the hardwaretype
        /// </summary>
        /// <param name="addressDataParamListModels"></param>
        /// <returns></returns>
        private async Task CheckForHardwareType(IList<AddressDataParamListModel> addressDataParamListModels)
        {
            await Task.Run(() =>
            {
                // The model list is polled at most 20 times at 250 ms each, about five seconds.
                // Task.Run keeps the sleeps off the calling thread.
                for (int attempt = 0; attempt < 20; attempt++)
                {
                    if (!addressDataParamListModels.Any(a => a.CompositeModelInfo == null))
                        break;
                    System.Threading.Thread.Sleep(250);
                }
            });
        }

        /// <summary>
        /// As async void, callers cannot await the load.
        /// </summary>
        public async override void OnAppearing()
        {
            base.OnAppearing();
            await GetCalibrateDevices();
        }
    }
}
