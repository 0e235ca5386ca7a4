using System;
using System.Windows.Input;
using VelvoLio.CalibrationEngine;
using VelvoLio.CalibrationInterface;
using VelvoLio.Controller.Functionality;
using VelvoLio.Models;
using VelvoLio.Shared.ViewModels.Misc;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelvoLio.Shared.ViewModels.Calibration
{
    /// <summary>
    /// Notes page of a factory calibration: Done resets the parameter to its factory calibration
    /// and writes a calibration record that keeps the notes.
    /// </summary>
    public class AddNotePageViewModel : CalibrateBaseViewModel
    {
        private IDeviceDetail _deviceDetail;
        private IDeviceParameter _deviceParameter;
        private string _notes;

        public AddNotePageViewModel()
        {
            FactoryCalibrateCommand = new Command(OnFactoryCalibrateExecuted);
        }

        public IDeviceDetail DeviceDetail
        {
            get { return _deviceDetail; }
            set
            {
                _deviceDetail = value;
                OnPropertyChanged(nameof(DeviceDetail));
            }
        }

        public IDeviceParameter DeviceParameter
        {
            get { return _deviceParameter; }
            set
            {
                _deviceParameter = value;
                OnPropertyChanged(nameof(DeviceParameter));
            }
        }

        public string Notes
        {
            get { return _notes; }
            set
            {
                _notes = value;
                OnPropertyChanged(nameof(Notes));
            }
        }

        public ICommand FactoryCalibrateCommand { get; private set; }

        /// <summary>
        /// The record is written only after the sensor has accepted the reset; the manager has
        /// then re-read the parameter's date and QC score into the same objects.
        /// </summary>
        private async void OnFactoryCalibrateExecuted()
        {
            var startTime = DateTime.UtcNow;
            ExecutionResult result;
            IsLoading = true;
            try
            {
                result = await CalibrationManager.Instance.FactoryReset(DeviceDetail, DeviceParameter);
            }
            finally
            {
                IsLoading = false;
            }

            if (!result.ExecutionStatus)
            {
                UIMessageController.DisplayAlert("Factory Reset", "Failed to factory reset calibration", "OK");
                return;
            }

            var calibrationRecord = new CalibrationRecord
            {
                SensorType = DeviceDetail.DeviceType.ToString(),
                Parameter = DeviceParameter.Name + "(" + DeviceParameter.RootUnit + ")",
                SensorSerialNumber = DeviceDetail.SerialNumber,
                SensorFirmwareVersion = DeviceDetail.FirmwareVersion,
                LastCalibrationTime = DeviceParameter.LastCalibrationDate,
                CalibrationStartTime = startTime,
                CalibrationEndTime = DateTime.UtcNow,
                CalibratedBy = Preferences.Get("LoggedinUserName", "Unknown"),
                CalibrationStatus = "Factory Calibrated",
                QcScore = DeviceParameter.QCScore.ToString()
            };
            calibrationRecord.AddNotes(Notes);
            new CalibrationRecordReaderWriter().Write(calibrationRecord);

            UIMessageController.DisplayCustomAlert("Factory calibration complete");
            await PopAsync();
        }
    }
}
