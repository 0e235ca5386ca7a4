/*
 * Shows a chosen sensor's serial number, port, QC score color and last calibration time, and lets
 * the user refresh these or run a factory reset. The constructor starts a background task that
 * sends a QC request and a last-calibration request through CommunicationController. Each request
 * sits in a loop of at most three tries, 500 ms apart. Replies come back through two private
 * events, whose handlers set the bound properties. IsProgressVisible is raised at the start of
 * each background run and cleared at its end.
 */
using VelvoLio.Common;
using VelvoLio.Controller;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models;
using VelvoLio.Models.Domain.Enums;
using VelvoLio.Models.ResponseModels;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace VelvoLio.Shared.ViewModels.Misc
{
    public class DOCalibrationVM : VMBase
    {
        private string sensorSerial;
        private int sensorPort;
        private bool isFactoryResetEnabled;
        private string lastCalibration;
        private AddressDataParamListModel sensor;
        private Color qcColor;

        public DOCalibrationVM(AddressDataParamListModel selectedSensor)
        {
            // Sets the shared LiveDataController busy flag before any request goes to this sensor.
            LiveDataController.Instance.IsBusy = true;
            sensor = selectedSensor;
            DisplaySensorData();
        }
        private void DisplaySensorData()
        {
            IsProgressVisible = true;
            SensorSerial = sensor.SerialNumber;
            SensorPort = sensor.Port;
            // These subscriptions must come before the first request, because the request methods
            // pass the event delegate itself as the callback; with no subscribers it would be
            // null.
            sensorQCDataCodeHandler += FdomCalibrationVM_sensorQCDataCodeHandler;
            lastcalibrationDateHandler += CalibrationViewModel_lastcalibrationDateHandler;
            RefreshCommand = new Command(Refresh);
            int retry = 0;
            Task.Run(() =>
            {
                do
                {
                    GetSensorQC();
                    Thread.Sleep(500);
                    retry++;
                } while (retry < 3 && qcValue == QCValue.Unknown);
                retry = 0;
                do
                {
                    GetLastCalibration();
                    Thread.Sleep(500);
                    retry++;
                } while (retry < 3 && LastCalibration == string.Empty);
                IsProgressVisible = false;
            });
        }

        private void FdomCalibrationVM_sensorQCDataCodeHandler(object sender, EventArgs e)
        {
            // The reply arrives as EventArgs and is cast to GenericDataModel to reach its
            // Response.
            GenericDataModel genericValue = (GenericDataModel)e;
            if (genericValue.Response != null)
            {
                QCModel sensorQC = genericValue.Response as QCModel;
                // The raw QCScore is cast straight to the QCValue enum, which then picks the
                // displayed color.
                qcValue = (QCValue)sensorQC.QCScore;
                QCColor = (Color)Utility.Instance.GetQCScoreColor(qcValue);
            }
        }

        private void CalibrationViewModel_lastcalibrationDateHandler(object sender, EventArgs e)
        {
            GenericDataModel genericValue = (GenericDataModel)e;
            // If the response is null or does not parse as a date, both properties keep their
            // current values.
            if (genericValue.Response != null && DateTime.TryParse(genericValue.Response.ToString(), out DateTime dateTime))
            {
                // Any date in 1970 is shown as factory calibrated and turns reset off. For
                // example, 1/1/1970 shows "<Factory Calibrated>".
                if (dateTime.Year == 1970)
                {
                    LastCalibration = "<Factory Calibrated>";
                    FactoryResetEnabled = false;
                    return;
                }
                // The "g" format gives the short date and short time in the current culture.
                LastCalibration = dateTime.ToString("g");
                FactoryResetEnabled = true;
            }
        }

        private event EventHandler sensorQCDataCodeHandler;
        private event EventHandler lastcalibrationDateHandler;
        public ICommand RefreshCommand { get; set; }

        private bool isProgressVisible;
        public bool IsProgressVisible
        {
            get { return isProgressVisible; }
            set
            {
                isProgressVisible = value;
                OnPropertyChanged(nameof(IsProgressVisible));
            }
        }

        public bool FactoryResetEnabled
        {
            get { return isFactoryResetEnabled; }
            set { isFactoryResetEnabled = value; OnPropertyChanged(nameof(FactoryResetEnabled)); }
        }

        public Color QCColor { get => qcColor; set { qcColor = value; OnPropertyChanged(nameof(QCColor)); } }
        public string SensorSerial { get => sensorSerial; set { sensorSerial = value; OnPropertyChanged(nameof(SensorSerial)); } }
        public int SensorPort { get => sensorPort; set { sensorPort = value; OnPropertyChanged(nameof(SensorPort)); } }
        public string LastCalibration { get => lastCalibration; set { lastCalibration = value; OnPropertyChanged(nameof(LastCalibration)); } }

        public string PageName { get; set; } = "Welcome to Exo Calibration";

        private QCValue qcValue;

        private void GetSensorQC()
        {
            // This is a fire-and-forget send; the QC result comes back later through
            // sensorQCDataCodeHandler, not as a return value.
            CommunicationController.Instance.CreateAndSendRequest(20, new int[] { 0, 9 }, new List<byte>(), sensorQCDataCodeHandler, sensor.Address);
        }

        private void GetLastCalibration()
        {
            CommunicationController.Instance.CreateAndSendRequest(4, new int[] { 0, 9 }, new List<byte>(), lastcalibrationDateHandler, sensor.Address);
        }

        public void DoFactoryReset()
        {
            IsProgressVisible = true;
            Task.Run(() =>
            {
                // The reset request has no reply handler. The two reads that follow refresh the QC
                // color and calibration date after the reset.
                CommunicationController.Instance.CreateAndSendRequest(6, new int[] { 0, 9 }, new List<byte>(), null, sensor.Address, 1);
                GetSensorQC();
                GetLastCalibration();
                IsProgressVisible = false;
            });
        }

        /// <summary>
        /// Sends each read only once, with no retry loop as at construction.
        /// </summary>
        private void Refresh()
        {
            IsProgressVisible = true;
            Task.Run(() =>
            {
                GetSensorQC();
                GetLastCalibration();
                IsProgressVisible = false;
            });
        }
    }
}
