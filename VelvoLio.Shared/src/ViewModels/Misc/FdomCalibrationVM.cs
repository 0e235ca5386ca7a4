/*
 * Shows the calibration state of two fDOM sensor directions, Updownlooker and Upward, and lets the
 * view refresh it or start a factory reset. On construction it reads the serial and port, attaches
 * four private events to handlers, and starts two QC-score and two last-calibration requests from
 * a background task, passing each event's delegate to the controller. The QC handlers each store
 * one score in qcValue1 or qcValue2 and combine both into FinalQCColor. The date handlers fill the
 * last-calibration text and the factory-reset flags. Every handler posts its property writes to
 * the main thread, and IsProgressVisible is raised before each batch of requests and lowered on
 * the main thread after it.
 */
using VelvoLio.Common;
using VelvoLio.Controllers;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Localization;
using VelvoLio.Models;
using VelvoLio.Models.Domain.Enums;
using VelvoLio.Models.ResponseModels;
using MvvmHelpers;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelvoLio.Shared.ViewModels.Misc
{
    public partial class FdomCalibrationVM : VMBase
    {
        private string sensorSerial;
        private int sensorPort;
        private bool isFactoryResetEnabled;
        private bool isFactoryResetEnabledQSU;
        private string lastCalibration;
        private string lastCalibrationQSU;
        private bool isProgressVisible = false;
        /// <summary>
        /// Score for the Updownlooker sensor; qcValue2 holds the Upward score. Each keeps its
        /// default value until its own response is handled, so the first combined colour is built
        /// from one real score and one default.
        /// </summary>
        private QCValue qcValue1;
        private QCValue qcValue2;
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
             
                OnPropertyChanged("IsProgressVisible");
            }
        }
        /// <summary>
        /// These private events act only as delegate holders: GetSensorQC and GetLastCalibration
        /// pass their current value to the controller. Nothing in this class raises them.
        /// </summary>
        private event EventHandler sensorQCDataCodeHandler;
        private event EventHandler sensorQCDataCodeHandlerQSU;
        private event EventHandler lastcalibrationDateHandler;
        private event EventHandler lastcalibrationDateHandlerQSU;
        /// <summary>
        /// The first load starts at once, so RefreshCommand, SensorSerial and SensorPort are set
        /// before the constructor returns. The QC and date properties stay unset until their
        /// handlers run.
        /// </summary>
        public FdomCalibrationVM()
        {
            DisplaySensorData();
        }

        /// <summary>
        /// Consolidated colour for both sensors, rebuilt by each QC handler from qcValue1 and
        /// qcValue2.
        /// </summary>
        private Color finalQcColor;
        public Color FinalQCColor
        {
            get
            {
                return finalQcColor;
            }
            set
            {
                finalQcColor = value;
                OnPropertyChanged("FinalQCColor");
            }
        }
        private void DisplaySensorData()
        {
            IsProgressVisible = true;
            // Serial and port are read synchronously on the calling thread, before any background
            // work starts.
            SensorSerial = FdomCalibrationController.Instance.GetfDOMSensorSerialNo();
            SensorPort = FdomCalibrationController.Instance.GetfDOMSensorPortNumber();
            // Subscriptions must come before Task.Run. An event field with no subscriber is null,
            // so calling the request methods earlier would hand the controller null delegates.
            sensorQCDataCodeHandler += CalibrationViewModel_sensorQCDataCodeHandler;
            sensorQCDataCodeHandlerQSU += FdomCalibrationVM_sensorQCDataCodeHandlerQSU;
            lastcalibrationDateHandler += CalibrationViewModel_lastcalibrationDateHandler;
            lastcalibrationDateHandlerQSU += FdomCalibrationVM_lastcalibrationDateHandlerQSU;
            RefreshCommand = new Command(Refresh);
            // The four requests run off the calling thread. Bound property updates are posted
            // back to the main thread.
            Task.Run(
            () =>
            {
                GetSensorQC();
                GetLastCalibration();
                // Posted to the main thread because IsProgressVisible raises a change notification
                // that the view is bound to.
                Device.BeginInvokeOnMainThread(() => IsProgressVisible = false);
            }
            );
        }

        /// <summary>
        /// Handles the Upward QC response. e must be a GenericDataModel, or the cast throws
        /// InvalidCastException, and a non-null Response must be a QCModel. The colour is
        /// recomputed from both stored scores, so whichever QC response is handled last sets the
        /// final colour.
        /// </summary>
        private void FdomCalibrationVM_sensorQCDataCodeHandlerQSU(object sender, EventArgs e)
        {
            GenericDataModel genericDataModel = (GenericDataModel)e;
            if (genericDataModel.Response != null)
            {
                QCModel QCModel = genericDataModel.Response as QCModel;
                this.qcValue2 = (QCValue)QCModel.QCScore;
                Device.BeginInvokeOnMainThread(() => FinalQCColor = (Color)Utility.Instance.GetQCScoreColor(Utility.Instance.GetConsolidateQC(this.qcValue1, this.qcValue2)));
            }
        }

        /// <summary>
        /// Handles the Updownlooker QC response and stores it in qcValue1, with the same input
        /// rules as the Upward handler.
        /// </summary>
        private void CalibrationViewModel_sensorQCDataCodeHandler(object sender, EventArgs e)
        {
            GenericDataModel genericDataModel = (GenericDataModel)e;
            if (genericDataModel.Response != null)
            {
                QCModel QCModel = genericDataModel.Response as QCModel;
                this.qcValue1 = (QCValue)QCModel.QCScore;
                Device.BeginInvokeOnMainThread(() => FinalQCColor = (Color)Utility.Instance.GetQCScoreColor(Utility.Instance.GetConsolidateQC(this.qcValue1, this.qcValue2)));
            }
        }

        /// <summary>
        /// Updates the Updownlooker date and reset flag only when Response is non-null and its text
        /// parses as a DateTime. Otherwise the previous values stay on screen. A date in any other
        /// year is shown in the current culture's "g" short date-and-time format, and reset is
        /// enabled.
        /// </summary>
        private void CalibrationViewModel_lastcalibrationDateHandler(object sender, EventArgs e)
        {
            GenericDataModel genericDataModel = (GenericDataModel)e;
            if (genericDataModel.Response != null
                && DateTime.TryParse(genericDataModel.Response.ToString(), out DateTime calibrationDate))
            {
                // Default date will indicate Factory Calibration was done
                if (calibrationDate.Year == 1970)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        LastCalibration = "<Factory Calibrated>";
                        FactoryResetEnabled = false;
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        LastCalibration = calibrationDate.ToString("g");
                        FactoryResetEnabled = true;
                    });
                }
            }
        }

        /// <summary>
        /// Uses the same parsing and the same 1970 rule as the Updownlooker handler. A non-factory
        /// date is shown as the raw response text, not in the "g" format.
        /// </summary>
        private void FdomCalibrationVM_lastcalibrationDateHandlerQSU(object sender, EventArgs e)
        {
            GenericDataModel genericDataModel = (GenericDataModel)e;
            if (genericDataModel.Response != null
                && DateTime.TryParse(genericDataModel.Response.ToString(), out DateTime calibrationDate))
            {
                // Default date will indicate Factory Calibration was done
                if (calibrationDate.Year == 1970)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        LastCalibrationQSU = "<Factory Calibrated>";
                        FactoryResetEnabledQSU = false;
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        LastCalibrationQSU = genericDataModel.Response.ToString();
                        FactoryResetEnabledQSU = true;
                    });
                }
            }
        }

        /// <summary>
        /// Set false by the date handler for the factory placeholder and true for any other parsed
        /// date.
        /// </summary>
        public bool FactoryResetEnabled
        {
            get
            {
                return isFactoryResetEnabled;
            }
            set
            {
                isFactoryResetEnabled = value;
              
                OnPropertyChanged("FactoryResetEnabled");
            }
        }
        private Color qcColorSummary;
        public Color QCColorSummary
        {
            get
            {
                return qcColorSummary;
            }
            set
            {
                qcColorSummary = value;
               
                OnPropertyChanged("QCColorSummary");
            }
        }

        private Color qcColor;
        public Color QCColor
        {
            get
            {
                return qcColor;
            }
            set
            {
                qcColor = value;
                OnPropertyChanged("QCColor");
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
                OnPropertyChanged("SensorSerial");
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
                OnPropertyChanged("SensorPort");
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
                OnPropertyChanged("LastCalibration");
            }
        }
        /// <summary>
        /// Upward counterpart of FactoryResetEnabled, driven by the QSU date handler.
        /// </summary>
        public bool FactoryResetEnabledQSU
        {
            get
            {
                return isFactoryResetEnabledQSU;
            }
            set
            {
                isFactoryResetEnabledQSU = value;
                OnPropertyChanged("FactoryResetEnabledQSU");
            }
        }
        private Color qcColorQSU;
        public Color QCColorQSU
        {
            get
            {
                return qcColorQSU;
            }
            set
            {
                qcColorQSU = value;
                OnPropertyChanged("QCColorQSU");
            }
        }

        public string LastCalibrationQSU
        {
            get
            {
                return lastCalibrationQSU;
            }
            set
            {
                lastCalibrationQSU = value;
                OnPropertyChanged("LastCalibrationQSU");
            }
        }
        public string PageName { get; set; }
        /// <summary>
        /// The Updownlooker result goes through the handler that fills qcValue1, and the Upward
        /// result through the one that fills qcValue2.
        /// </summary>
        private void GetSensorQC()
        {
           FdomCalibrationController.Instance.GetfDOMSensorQC(sensorQCDataCodeHandler,FdomParam.Updownlooker);
            FdomCalibrationController.Instance.GetfDOMSensorQC(sensorQCDataCodeHandlerQSU,FdomParam.Upward);
        }
        /// <summary>
        /// Pairs each sensor direction with its own date handler, so the two dates and reset flags
        /// never overwrite each other.
        /// </summary>
        private void GetLastCalibration()
        {
            FdomCalibrationController.Instance.GetLastCalibrationDate(lastcalibrationDateHandler, FdomParam.Updownlooker);
            FdomCalibrationController.Instance.GetLastCalibrationDate(lastcalibrationDateHandlerQSU, FdomParam.Upward);
        }

        /// <summary>
        /// Requests the factory reset for the given sensor with no result handler. It then re-reads
        /// QC and dates for both sensors, so that the colour, text and reset flags are fetched
        /// after the reset request. The reset comes first inside the task, which keeps the re-query
        /// from running ahead of it.
        /// </summary>
        public void DoFactoryReset(FdomParam fdomParam)
        {
            IsProgressVisible = true;
            Task.Run(() =>
            {
                FdomCalibrationController.Instance.DoFactoryReset(null, fdomParam);
                GetSensorQC();
                GetLastCalibration();
                Device.BeginInvokeOnMainThread(() => IsProgressVisible = false);
            });
        }

        /// <summary>
        /// Target of RefreshCommand. It repeats the requests from DisplaySensorData without
        /// subscribing the handlers again. They stay attached, and adding them a second time would
        /// run each handler twice for every response.
        /// </summary>
        private void Refresh()
        {
            IsProgressVisible = true;
            Task.Run(() =>
            {
                GetSensorQC();
                GetLastCalibration();
                Device.BeginInvokeOnMainThread(() => IsProgressVisible = false);
            });
        }
    }
}
