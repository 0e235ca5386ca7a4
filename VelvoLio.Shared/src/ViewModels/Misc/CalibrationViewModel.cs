/*
 * View model for a sensor calibration screen: it shows the sensor's serial and port, a colour for
 * its QC score, and the last calibration date. The constructor copies the serial and port and
 * wires two private events to response handlers. It then creates RefreshCommand and starts a
 * refresh. A refresh hands those events to CalibrationController as callbacks and polls on a
 * background task. The handlers turn each GenericDataModel response into bound properties, which
 * raise change notifications.
 */
using VelvoLio.Common;
using VelvoLio.Controllers;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models;
using VelvoLio.Models.Domain;
using VelvoLio.Models.Domain.Enums;
using VelvoLio.Models.ResponseModels;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace VelvoLio.Shared.ViewModels.Misc
{
    public class CalibrationViewModel : VMBase
    {
        private int sensorPort;
        private bool isFactoryResetEnabled;
        private string sensorSerial;
        private string lastCalibration;
        private bool isProgressVisible;
        private QCValue qcValue;
        private AddressDataParamListModel sensor;
        private Color qcColor;
        /// <summary>
        /// Never raised here; each is passed to CalibrationController as the callback for one kind
        /// of request, with its handler already attached.
        /// </summary>
        event EventHandler sensorQCDataCodeHandler;
        event EventHandler lastcalibrationDateHandler;

        public ICommand RefreshCommand { get; set; }

        public bool IsProgressVisible
        {
            get
            {
                return isProgressVisible;
            }
            set
            {
                isProgressVisible = value;
                OnPropertyChanged(nameof(IsProgressVisible));
            }
        }

        public CalibrationViewModel(AddressDataParamListModel selectedSensor)
        {
            // The shared live-data controller is marked busy before the first refresh starts.
            LiveDataController.Instance.IsBusy = true;
            sensor = selectedSensor;
            // Handlers must be attached before Refresh runs, because Refresh passes these event
            // fields to the controller right away.
            DisplaySensorData();
        }

        void DisplaySensorData()
        {
            sensorSerial = sensor.SerialNumber;
            sensorPort = sensor.Port;
            sensorQCDataCodeHandler += CalibrationViewModel_sensorQCDataCodeHandler;
            lastcalibrationDateHandler += CalibrationViewModel_lastcalibrationDateHandler;
            RefreshCommand = new Command(Refresh);
            Refresh();
        }

        private void CalibrationViewModel_sensorQCDataCodeHandler(object sender, EventArgs e)
        {
            // Expects a GenericDataModel; a different EventArgs type throws InvalidCastException
            // here.
            var result = (GenericDataModel)e;

            if (result.Response != null)
            {
                var response = result.Response as QCModel;
                // A response that is not a QCModel is ignored, so qcValue keeps its previous
                // value.
                if (response == null) return;
                // The numeric score is cast straight to the enum. qcValue also ends the QC retry
                // loop in Refresh.
                qcValue = (QCValue)response.QCScore;
                  QCColor =  Utility.Instance.GetQCScoreColor(qcValue);
            }

        }

        private void CalibrationViewModel_lastcalibrationDateHandler(object sender, EventArgs e)
        {
            var result = (GenericDataModel)e;

            if (result.Response != null)
            {
                // A response that does not parse as a date leaves LastCalibration unchanged, so
                // Refresh may retry.
                if (DateTime.TryParse(result.Response.ToString(), out DateTime date))
                {
                    // Any date in 1970 is shown as factory calibrated, and factory reset is
                    // disabled. Any other year shows the date and enables reset.
                    if (date.Year == 1970)
                    {
                        LastCalibration = "<Factory Calibrated>";
                        FactoryResetEnabled = false;
                    }
                    else
                    {
                        // "g" gives the short date and short time in the current culture.
                        LastCalibration = date.ToString("g");
                        FactoryResetEnabled = true;
                    }
                }
            }
        }

        public bool FactoryResetEnabled
        {
            get
            {
                return isFactoryResetEnabled;
            }
            set
            {
                isFactoryResetEnabled = value;
                OnPropertyChanged(nameof(FactoryResetEnabled));
            }
        }

        public Color QCColor
        {
            get
            {
                return qcColor;
            }
            set
            {
                qcColor = value;
                OnPropertyChanged(nameof(QCColor));
            }
        }

        public string SensorSerial
        {
            get
            {
                return sensorSerial;
            }
            set
            {
                sensorSerial = value;
                OnPropertyChanged(nameof(SensorSerial));
            }
        }

        public int SensorPort
        {
            get
            {
                return sensorPort;
            }
            set
            {
                sensorPort = value;
                OnPropertyChanged(nameof(SensorPort));
            }
        }

        public string LastCalibration
        {
            get
            {
                return lastCalibration;
            }
            set
            {
                lastCalibration = value;
                OnPropertyChanged(nameof(LastCalibration));
            }
        }

        public string PageName { get; set; } = "Welcome to Exo Calibration";
        void GetSensorQC()
        {
            CalibrationController.Instance.GetTurbiditySensorQC(sensorQCDataCodeHandler, sensor.Address);
        }

        void GetLastCalibration()
        {
            CalibrationController.Instance.GetLastCalibrationDate(lastcalibrationDateHandler, sensor.Address);
        }

        public void DoFactoryReset()
        {
            // Sent with no callback, so the reset's own response is not handled. The refresh
            // re-reads QC and calibration state instead.
            CalibrationController.Instance.DoFactoryReset(null, sensor.Address);
            Refresh();
        }

        void Refresh()
        {
            IsProgressVisible = true;
            // Both phases run off the calling thread, because each try blocks for 500 ms.
            Task.Run(() =>
            {
                var tries = 0;
                // Each do-while loop runs at least once and at most three times, so the two phases
                // take about 1 to 3 seconds each.
                do
                {
                    GetSensorQC();
                    System.Threading.Thread.Sleep(500);
                    tries++;
                }
                while (tries < 3 && qcValue == QCValue.Invalid);

                tries = 0;
                do
                {
                    GetLastCalibration();
                    System.Threading.Thread.Sleep(500);
                    tries++;
                }
                while (tries < 3 && string.IsNullOrEmpty(LastCalibration));
                IsProgressVisible = false;
            });
        }
    }
}
