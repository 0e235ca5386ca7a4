/*
 * Runs a turbidity sensor calibration of up to three points, driving the device through
 * TurbidityCalibrationController and building a CalibrationRecord that is written out at the end.
 * Device replies arrive through EventHandler delegates created once in the constructor; each
 * handler unpacks a GenericDataModel and stores the value in a field or a bindable property, while
 * loops on background threads sleep and re-request until those fields are filled. activeCalibPoint
 * decides which numbered set of properties the handlers write, and applyCalibPointClicked stops
 * the per-point polling thread. The flow is sensor info, then point 1, optionally points 2 and 3
 * via AddAnotherCalibPoint, then SetCalibrationTime to finish; StopCalibration leaves early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VelvoLio.Common;
using VelvoLio.Controller.Functionality;
using VelvoLio.Controllers;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Interfaces;
using VelvoLio.Models;
using VelvoLio.Models.ResponseModels;
using VelvoLio.Shared.ViewModels.DataModels;
using Xamarin.Forms;

namespace VelvoLio.Shared.ViewModels.Misc
{
    public partial class TurbidityCalibrationViewModel : VMBase
    {
        #region members

        /// <summary>
        /// Raised only by StopCalibration, with no arguments, so a subscriber can react to the user
        /// leaving calibration.
        /// </summary>
        public event Action ViewEvent;

        private const string Stable = "Stable";
        /// <summary>
        /// Compared ignoring case in StabilityStatus to colour a point red, and with exact case in
        /// ApplyCalibPoint to decide whether to ask for confirmation.
        /// </summary>
        private const string UnStable = "Unstable";

        /// <summary>
        /// Body of the confirmation alert that ApplyCalibPoint shows when the active point's
        /// stability text equals UnStable; the user's answer is routed to StabilityCheckHandler.
        /// </summary>
        private const string UnstableMessage = "Sensor is unstable";
        /// <summary>
        /// First line of the warning built by the ApplyStepNChanges methods when
        /// CheckCoEfficientsValidity fails; the six temporary coefficients are appended after it.
        /// </summary>
        private const string CoEffiecientRangeMessage = "Calibration Exceeds Expected Limits";

        /// <summary>
        /// Set true when a coefficient check fails or when the user confirms applying an unstable
        /// point; SetCalibrationTime reads it to pick between the two completion status texts.
        /// Nothing in this class sets it back to false.
        /// </summary>
        private bool isWarning = false;
        /// <summary>
        /// Accumulates sensor identity, firmware versions, times, per-point records and the QC
        /// result over the whole session; SetCalibrationTime stamps the end time and status and
        /// writes it out.
        /// </summary>
        private CalibrationRecord calibrationRecord;

        /// <summary>
        /// Each handler field is a delegate built once in the constructor and handed to the
        /// controller's request methods, which report replies through it; reusing the same delegate
        /// for repeated requests means every retry feeds the same method.
        /// </summary>
        private EventHandler supportedCalibPoints;
        private EventHandler sondeFirmwareHandler;
        private EventHandler sensorFirmwareHandler;
        private EventHandler sensorRangeHandler;
        private EventHandler calibrationInputs;
        private EventHandler stabilityHandler;
        private EventHandler fnuDataHandler;
        private EventHandler temperatureDataHandler;
        private EventHandler coeffiecientsHandler;
        private EventHandler tempCoeffiecientsHandler;
        private EventHandler coeffiecientsValidityHandler;
        private EventHandler lastCalibTimeHandler;
        private EventHandler temperaryListDataHandler;
        private EventHandler temperaryListDataHandlerPre;
        private EventHandler qcScoreHandler;

        /// <summary>
        /// Shared controller instance; every device request in this class goes through it.
        /// </summary>
        private TurbidityCalibrationController turbidityCalibrationController;

        /// <summary>
        /// Filled by CoefficientsValidityData with lower and upper bounds in pairs, one pair per
        /// temporary coefficient; emptied by ClearCoeffientsValues before each point is applied so
        /// the polling loops wait for a fresh reply.
        /// </summary>
        private List<float> coEfficientsRange = new List<float>();
        /// <summary>
        /// Filled by TempCoefficientsData with the coefficients computed for the point just
        /// applied; checked against coEfficientsRange and printed in the warning text.
        /// </summary>
        private List<float> tempCoEfficients = new List<float>();
        /// <summary>
        /// Per-point minimum and maximum for standard values, received by SensorRangeHandler;
        /// CheckStandardValueInRange needs exactly three entries numbered 1 to 3.
        /// </summary>
        private List<SensorRange> standardValuesRange;

        /// <summary>
        /// Backing field of SupportedCalibPoints; -1 means no reply yet, and
        /// DisplayTurbiditySensorInfo keeps requesting while it holds that value.
        /// </summary>
        private int calibPoints = -1;
        /// <summary>
        /// Stop flag for the RunTillApplyCalibPointClicked thread, written from command and task
        /// threads; setting it true ends live stability, reading and temperature polling for the
        /// current point, and each StartCalibPointN sets it false before starting a new thread.
        /// </summary>
        public bool applyCalibPointClicked = false;
        /// <summary>
        /// Number of the point being worked on, exposed as CurrentCalibPoint for display;
        /// activeCalibPoint, not this field, is what the handlers and apply logic switch on.
        /// </summary>
        private int currentCalibPoint = 0;
        private int portNumber = 0;

        private string serialNumber;

        private string calibPoint1;
        private string calibPoint2;
        private string calibPoint3;

        private string standardValue1;
        private string standardValue2;
        private string standardValue3;

        private string dataStability1;
        private string dataStability2;
        private string dataStability3;

        private string preCalibraionValue1;
        private string preCalibraionValue2;
        private string preCalibraionValue3;

        private string postCalibrationValue1;
        private string postCalibrationValue2;
        private string postCalibrationValue3;

        private string temperature1;
        private string temperature2;
        private string temperature3;

        /// <summary>
        /// Selects which numbered property set (1, 2 or 3) the reply handlers write and which
        /// ApplyStepNChanges runs. StartCalibPoint1 sets it to One, while StartCalibPoint2 and
        /// StartCalibPoint3 rely on AddAnotherCalibPoint having set it before calling them.
        /// </summary>
        private CalibPoint activeCalibPoint;

        /// <summary>
        /// These three flags drive which buttons are shown: apply while a point is being measured,
        /// add after point 1 or 2 is applied, complete after point 3 is applied.
        /// </summary>
        private bool isAddCalibPoint = false;
        private bool isApplyCalibPoint = false;
        private bool isCompleteCalibPoint = false;

        /// <summary>
        /// Holds the colour name from GetQCScoreColor, not the score word; SetCalibrationTime
        /// clears it to null and polls until QcScoreData fills it.
        /// </summary>
        private string qcScore;
        private bool isProgressVisible = false;

        /// <summary>
        /// Set true only near the end of SetCalibrationTime, at the same moment the other three
        /// action flags are all turned off.
        /// </summary>
        private bool isViewReocrd = false;

        #endregion

        #region Constructor

        private IExport logService = Xamarin.Forms.DependencyService.Get<IExport>();

        /// <summary>
        /// Sets fixed record fields and the serial numbers known so far, starts in the apply state
        /// with every other flag off, and binds commands and reply handlers.
        /// DisplayTurbiditySensorInfo is called only after that, because its background work passes
        /// these handler fields to the controller.
        /// </summary>
        public TurbidityCalibrationViewModel()
        {
            calibrationRecord = new CalibrationRecord();
            calibrationRecord.SensorType = "Turbidity";
            calibrationRecord.CalibratedBy = "Unknown";
            calibrationRecord.Parameter = "Turbidity(FNU)";
            calibrationRecord.InstrumentSerialNumber = CalibrationController.Instance.GetSondeSensorSerialNo();
            // The sensor serial number is read again in DisplayTurbiditySensorInfo, where it also
            // fills SerialNumber for display.
            calibrationRecord.SensorSerialNumber = CalibrationController.Instance.GetTurbiditySensorSerialNo();

            // Resets the -1 sentinel that DisplayTurbiditySensorInfo polls on.
            calibPoints = -1;
            IsApplyCalibPoint = true;
            IsAddCalibPoint = false;
            IsCompleteCalibPoint = false;
            IsViewReocrd = false;

            turbidityCalibrationController = TurbidityCalibrationController.Instance;

            ApplyCommand = new Command(ApplyCalibPoint);
            CalcelCommand = new Command(StopCalibration);
            AddAnotheCalPointCommand = new Command(AddAnotherCalibPoint);
            RedoCalPointCommand = new Command(RedoCalPoint);
            // Completing the session is SetCalibrationTime; CalcelCommand maps to StopCalibration,
            // which leaves without saving.
            CompleteCalibraionCommand = new Command(SetCalibrationTime);
            StartWiperCommand = new Command(StartWiper);

            // Each += onto a null delegate field leaves a delegate with exactly one target method.
            supportedCalibPoints += new EventHandler(SupportedCalibrationPoints);
            sensorRangeHandler += new EventHandler(SensorRangeHandler);

            calibrationInputs += calibrationInputs;
            stabilityHandler += new EventHandler(StabilityStatus);
            fnuDataHandler += new EventHandler(FnuData);
            temperatureDataHandler += new EventHandler(TemperatureData);

            coeffiecientsHandler += new EventHandler(CoefficientsData);
            coeffiecientsValidityHandler += new EventHandler(CoefficientsValidityData);
            tempCoeffiecientsHandler += new EventHandler(TempCoefficientsData);

            lastCalibTimeHandler += new EventHandler(LastCalibTime);
            qcScoreHandler += new EventHandler(QcScoreData);

            temperaryListDataHandler += new EventHandler(GetTemperaryListData);
            temperaryListDataHandlerPre += new EventHandler(GetTemperaryListDataPre);

            sondeFirmwareHandler += new EventHandler(GetSondeFirmwareVersion);
            sensorFirmwareHandler += new EventHandler(GetSensorFirmwareVersion);

            // Called last, so every field and handler above exists before the background task uses
            // them.
            DisplayTurbiditySensorInfo();
        }

        #endregion

        #region Procs

        /// <summary>
        /// Runs the start-up sequence on a pool thread with the progress indicator shown. It fires
        /// three initial requests, then repeats the supported-points and sensor-range requests once
        /// a second until SupportedCalibPoints leaves -1 and StandardValuesRange holds entries,
        /// since apply validation needs the ranges. Coefficients and firmware versions are
        /// requested without waiting, and measuring of point 1 then begins.
        /// </summary>
        private void DisplayTurbiditySensorInfo()
        {
            IsProgressVisible = true;

            Task.Run(() =>
            {
                SerialNumber = CalibrationController.Instance.GetTurbiditySensorSerialNo();
                calibrationRecord.SensorSerialNumber = SerialNumber;
                // The start time is taken when this task runs, before any device request, and is
                // stored as UTC.
                calibrationRecord.CalibrationStartTime = DateTime.UtcNow;
                PortNumber = CalibrationController.Instance.GetTurbiditySensorPortNumber();

                turbidityCalibrationController.LastCalibTime(lastCalibTimeHandler);
                turbidityCalibrationController.GetSupportedCalibrationPoints(supportedCalibPoints);
                turbidityCalibrationController.GetSensorRange(sensorRangeHandler);

                // SupportedCalibPoints is read here only as a readiness signal; its value does not
                // limit how many points AddAnotherCalibPoint offers.
                while (SupportedCalibPoints == -1)
                {
                    turbidityCalibrationController.GetSupportedCalibrationPoints(supportedCalibPoints);
                    System.Threading.Thread.Sleep(1000);
                }
                // Waits for ranges because CheckStandardValueInRange returns false for any value
                // until exactly three ranges are present.
                while (StandardValuesRange == null || StandardValuesRange.Count == 0)
                {
                    turbidityCalibrationController.GetSensorRange(sensorRangeHandler);
                    System.Threading.Thread.Sleep(1000);
                }

                turbidityCalibrationController.GetCoefficeintsData(coeffiecientsHandler);
                turbidityCalibrationController.GetSensorFirmwareVersion(sensorFirmwareHandler);
                turbidityCalibrationController.GetSondeFirmwareVersion(sondeFirmwareHandler);
                IsProgressVisible = false;
                // Called from the pool thread, so point 1 setup and its polling thread start from
                // there.
                StartCalibPoint1();
            });
        }

        /// <summary>
        /// Resets point 1 to its defaults and launches a dedicated thread that polls live
        /// stability, pre-calibration reading and temperature until apply. Only this start method
        /// sets activeCalibPoint. The flag is cleared before the thread starts; in the other order
        /// the new thread would exit at once while the flag was still true from an earlier apply.
        /// </summary>
        private void StartCalibPoint1()
        {
            CalibPoint1 = "1";
            // Default standard for this point; the public setter lets the view change it, and
            // ApplyCalibPoint parses whatever the property holds when apply is pressed.
            StandardValue1 = "0.00";
            CurrentCalibPoint = 1;
            applyCalibPointClicked = false;
            activeCalibPoint = CalibPoint.One;
            // Placeholder until GetTemperaryListData delivers the post-calibration reading after
            // apply.
            PostCalibrationValue1 = "Pending...";
            var runner = new System.Threading.Thread(RunTillApplyCalibPointClicked);
            runner.Start();
        }

        /// <summary>
        /// Same as StartCalibPoint1 for point 2 with its own default standard, but leaves
        /// activeCalibPoint as the caller set it.
        /// </summary>
        private void StartCalibPoint2()
        {
            CalibPoint2 = "2";
            StandardValue2 = "124.00";
            CurrentCalibPoint = 2;
            applyCalibPointClicked = false;
            PostCalibrationValue2 = "Pending...";
            var runner = new System.Threading.Thread(RunTillApplyCalibPointClicked);
            runner.Start();
        }

        /// <summary>
        /// Same pattern for point 3, the last one; AddAnotherCalibPoint sets activeCalibPoint to
        /// Three before calling it.
        /// </summary>
        private void StartCalibPoint3()
        {
            CalibPoint3 = "3";
            StandardValue3 = "1010.00";
            CurrentCalibPoint = 3;
            applyCalibPointClicked = false;
            PostCalibrationValue3 = "Pending...";
            var runner = new System.Threading.Thread(RunTillApplyCalibPointClicked);
            runner.Start();
        }

        /// <summary>
        /// Reply for the supported point count; a null Response leaves the -1 sentinel in place so
        /// the start-up loop asks again.
        /// </summary>
        private void SupportedCalibrationPoints(object sender, EventArgs e)
        {
            // Each handler casts EventArgs straight to GenericDataModel, so a reply of any other
            // type would throw InvalidCastException.
            GenericDataModel _Envelope = (GenericDataModel)e;
            if (_Envelope.Response != null)
            {
                SupportedCalibPoints = (int)_Envelope.Response;
            }
        }

        private void CoefficientsData(object sender, EventArgs e)
        {
            GenericDataModel _Envelope = (GenericDataModel)e;
            if (_Envelope.Response != null)
            {
                var _Value = (List<float>)_Envelope.Response;
                if (_Value != null && _Value.Any())
                {
                    for (int i = 0; i < _Value.Count; i++)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Stores the bound pairs only when the list is non-empty, so an empty reply keeps the
        /// polling loops in ApplyStepNChanges requesting again.
        /// </summary>
        private void CoefficientsValidityData(object sender, EventArgs e)
        {
            GenericDataModel _Envelope = (GenericDataModel)e;
            if (_Envelope.Response != null)
            {
                List<float> _Value = (List<float>)_Envelope.Response;

                if (_Value != null && _Value.Any())
                {
                    coEfficientsRange = _Value;
                }
            }
        }

        /// <summary>
        /// Same rule as CoefficientsValidityData: only a non-empty list replaces tempCoEfficients,
        /// which ends the first polling loop of each apply step.
        /// </summary>
        private void TempCoefficientsData(object sender, EventArgs e)
        {
            GenericDataModel _Envelope = (GenericDataModel)e;
            if (_Envelope.Response != null)
            {
                List<float> _Value = (List<float>)_Envelope.Response;

                if (_Value != null && _Value.Any())
                {
                    tempCoEfficients = _Value;
                    for (int i = 0; i < _Value.Count; i++)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the whole range list; a non-null but empty reply still leaves the start-up loop
        /// requesting, since that loop checks Count.
        /// </summary>
        private void SensorRangeHandler(object sender, EventArgs e)
        {
            GenericDataModel _Envelope = (GenericDataModel)e;
            if (_Envelope.Response != null)
            {
                StandardValuesRange = (List<SensorRange>)_Envelope.Response;
            }
        }

        /// <summary>
        /// Maps the integer score to two strings: the colour name kept in qcScore for the
        /// completion alert, and the word saved in the record. For example a score of 1 gives
        /// 'Orange' and 'Warning'; any value other than 0, 1 or 2 gives 'White' and an empty
        /// string.
        /// </summary>
        private void QcScoreData(object sender, EventArgs e)
        {
            GenericDataModel _Envelope = (GenericDataModel)e;
            if (_Envelope.Response != null)
            {
                var _Value = _Envelope.Response as QCModel;
                qcScore = GetQCScoreColor(_Value.QCScore);
                calibrationRecord.QcScore = GetQCScore(_Value.QCScore);
            }
        }

        private void CalibrationInputs(object sender, EventArgs e)
        {
            GenericDataModel _Envelope = (GenericDataModel)e;
            if (_Envelope.Response != null)
            {

            }
        }

        /// <summary>
        /// Records the previous calibration time unless its year is 1970, in which case
        /// LastCalibrationTime keeps whatever value the record already has.
        /// </summary>
        private void LastCalibTime(object sender, EventArgs e)
        {
            GenericDataModel _Envelope = (GenericDataModel)e;
            if (_Envelope.Response != null)
            {
                var _Value = (DateTime)_Envelope.Response;
                if (_Value.Year != 1970)
                {
                    calibrationRecord.LastCalibrationTime = _Value;
                }
            }
        }

        /// <summary>
        /// Writes the stability text to the active point and colours it: green by default, red when
        /// the text matches 'Unstable' ignoring case, so 'UNSTABLE' turns red while 'Stable' or any
        /// other text stays green.
        /// </summary>
        private void StabilityStatus(object sender, EventArgs e)
        {
            GenericDataModel _Envelope = (GenericDataModel)e;
            if (_Envelope.Response != null)
            {
                var _Value = (string)_Envelope.Response;

                if (CalibPoint.One == activeCalibPoint)
                {
                    StabilityColor1 = Color.Green;
                    DataStability1 = _Value;
                    if (_Value.ToLower() == UnStable.ToLower())
                    {
                        StabilityColor1 = Color.Red;
                    }
                }
                else if (CalibPoint.Two == activeCalibPoint)
                {
                    StabilityColor2 = Color.Green;
                    DataStability2 = _Value;
                    if (_Value.ToLower() == UnStable.ToLower())
                    {
                        StabilityColor2 = Color.Red;
                    }
                }
                else if (CalibPoint.Three == activeCalibPoint)
                {
                    StabilityColor3 = Color.Green;
                    DataStability3 = _Value;
                    if (_Value.ToLower() == UnStable.ToLower())
                    {
                        StabilityColor3 = Color.Red;
                    }
                }
            }
        }

        private void FnuData(object sender, EventArgs e)
        {
            GenericDataModel _Envelope = (GenericDataModel)e;
            if (_Envelope.Response != null)
            {

                var _Value = (List<float>)_Envelope.Response;
                if (CalibPoint.One == activeCalibPoint)
                {

                    if (_Value != null && _Value.Any())
                    {
                        PreCalibraionValue1 = _Value[0].ToString("0.00");
                    }
                }
                else if (CalibPoint.Two == activeCalibPoint)
                {
                    if (_Value != null && _Value.Any())
                    {
                        PreCalibraionValue2 = _Value[0].ToString("0.00");
                    }
                }
                else if (CalibPoint.Three == activeCalibPoint)
                {
                    if (_Value != null && _Value.Any())
                    {
                        PreCalibraionValue3 = _Value[0].ToString("0.00");
                    }
                }
            }
        }

        /// <summary>
        /// Formats the first temperature with three decimals, e.g. 21.5 becomes '21.500', into the
        /// active point's property; fed by the polling thread until apply, and an empty list
        /// changes nothing.
        /// </summary>
        private void TemperatureData(object sender, EventArgs e)
        {
            GenericDataModel _Envelope = (GenericDataModel)e;
            if (_Envelope.Response != null)
            {
                var _Value = (List<float>)_Envelope.Response;

                if (CalibPoint.One == activeCalibPoint)
                {
                    if (_Value != null && _Value.Any())
                    {
                        Temperature1 = _Value[0].ToString("0.000");
                    }
                }
                else if (CalibPoint.Two == activeCalibPoint)
                {
                    if (_Value != null && _Value.Any())
                    {
                        Temperature2 = _Value[0].ToString("0.000");
                    }
                }
                else if (CalibPoint.Three == activeCalibPoint)
                {
                    if (_Value != null && _Value.Any())
                    {
                        Temperature3 = _Value[0].ToString("0.000");
                    }
                }
            }
        }

        /// <summary>
        /// The firmware handlers copy the string reply straight into the record; a null reply
        /// leaves the record field unchanged.
        /// </summary>
        private void GetSondeFirmwareVersion(object sender, EventArgs e)
        {
            GenericDataModel _Envelope = (GenericDataModel)e;
            if (_Envelope.Response != null)
            {
                var _Value = (string)_Envelope.Response;
                calibrationRecord.InstrumentFirmwareVersion = _Value;
            }
        }

        private void GetSensorFirmwareVersion(object sender, EventArgs e)
        {
            GenericDataModel _Envelope = (GenericDataModel)e;
            if (_Envelope.Response != null)
            {
                var _Value = (string)_Envelope.Response;
                calibrationRecord.SensorFirmwareVersion = _Value;
            }
        }

        /// <summary>
        /// Post-calibration reply, requested right after the bucket and input are sent. 'N2'
        /// formatting adds group separators per the current culture, so 1234.5 shows as '1,234.50'
        /// under an English culture, unlike a fixed '0.00' pattern.
        /// </summary>
        private void GetTemperaryListData(object sender, EventArgs e)
        {
            GenericDataModel _Envelope = (GenericDataModel)e;
            if (_Envelope.Response != null)
            {
                var _Value = (List<float>)_Envelope.Response;
                if (CalibPoint.One == activeCalibPoint)
                {
                    if (_Value != null && _Value.Any())
                    {
                        PostCalibrationValue1 = _Value[0].ToString("N2");
                    }
                }
                else if (CalibPoint.Two == activeCalibPoint)
                {
                    if (_Value != null && _Value.Any())
                    {
                        PostCalibrationValue2 = _Value[0].ToString("N2");
                    }
                }
                else if (CalibPoint.Three == activeCalibPoint)
                {
                    if (_Value != null && _Value.Any())
                    {
                        PostCalibrationValue3 = _Value[0].ToString("N2");
                    }
                }
            }
        }

        /// <summary>
        /// Live pre-calibration reading fed by the polling thread; it overwrites the active point's
        /// value on every reply, so the value copied into the point record is the latest one
        /// received.
        /// </summary>
        private void GetTemperaryListDataPre(object sender, EventArgs e)
        {
            GenericDataModel _Envelope = (GenericDataModel)e;
            if (_Envelope.Response != null)
            {
                var _Value = (List<float>)_Envelope.Response;
                if (CalibPoint.One == activeCalibPoint)
                {
                    if (_Value != null && _Value.Any())
                    {
                        PreCalibraionValue1 = _Value[0].ToString("N2");
                    }
                }
                else if (CalibPoint.Two == activeCalibPoint)
                {
                    if (_Value != null && _Value.Any())
                    {
                        PreCalibraionValue2 = _Value[0].ToString("N2");
                    }
                }
                else if (CalibPoint.Three == activeCalibPoint)
                {
                    if (_Value != null && _Value.Any())
                    {
                        PreCalibraionValue3 = _Value[0].ToString("N2");
                    }
                }
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// Every bindable property below stores the value and raises PropertyChanged on each set,
        /// even when the value is unchanged; many are set from background threads.
        /// </summary>
        public string SerialNumber
        {
            get { return serialNumber; }
            set
            {
                serialNumber = value;
                OnPropertyChanged(nameof(SerialNumber));
            }
        }

        /// <summary>
        /// Set by SupportedCalibrationPoints; stays -1 until a reply arrives.
        /// </summary>
        public int SupportedCalibPoints
        {
            get { return calibPoints; }
            set
            {
                calibPoints = value;
                OnPropertyChanged(nameof(SupportedCalibPoints));
            }
        }

        public List<SensorRange> StandardValuesRange
        {
            get { return standardValuesRange; }
            set
            {
                standardValuesRange = value;
                OnPropertyChanged(nameof(StandardValuesRange));
            }
        }

        public int CurrentCalibPoint
        {
            get { return currentCalibPoint; }
            set
            {
                currentCalibPoint = value;
                OnPropertyChanged(nameof(CurrentCalibPoint));
            }
        }

        public int PortNumber
        {
            get { return portNumber; }
            set
            {
                portNumber = value;
                OnPropertyChanged(nameof(PortNumber));
            }
        }

        public string CalibPoint1
        {
            get { return calibPoint1; }
            set
            {
                calibPoint1 = value;
                OnPropertyChanged(nameof(CalibPoint1));
            }
        }

        public string CalibPoint2
        {
            get { return calibPoint2; }
            set
            {
                calibPoint2 = value;
                OnPropertyChanged(nameof(CalibPoint2));
            }
        }

        public string CalibPoint3
        {
            get { return calibPoint3; }
            set
            {
                calibPoint3 = value;
                OnPropertyChanged(nameof(CalibPoint3));
            }
        }

        public string StandardValue1
        {
            get { return standardValue1; }
            set
            {
                standardValue1 = value;
                OnPropertyChanged(nameof(StandardValue1));
            }
        }

        public string StandardValue2
        {
            get { return standardValue2; }
            set
            {
                standardValue2 = value;
                OnPropertyChanged(nameof(StandardValue2));
            }
        }

        public string StandardValue3
        {
            get { return standardValue3; }
            set
            {
                standardValue3 = value;
                OnPropertyChanged(nameof(StandardValue3));
            }
        }

        public string DataStability1
        {
            get { return dataStability1; }
            set
            {
                dataStability1 = value;
                OnPropertyChanged(nameof(DataStability1));
            }
        }

        public string DataStability2
        {
            get { return dataStability2; }
            set
            {
                dataStability2 = value;
                OnPropertyChanged(nameof(DataStability2));
            }
        }

        public string DataStability3
        {
            get { return dataStability3; }
            set
            {
                dataStability3 = value;
                OnPropertyChanged(nameof(DataStability3));
            }
        }

        public string PreCalibraionValue1
        {
            get { return preCalibraionValue1; }
            set
            {
                preCalibraionValue1 = value;
                OnPropertyChanged(nameof(PreCalibraionValue1));
            }
        }

        public string PreCalibraionValue2
        {
            get { return preCalibraionValue2; }
            set
            {
                preCalibraionValue2 = value;
                OnPropertyChanged(nameof(PreCalibraionValue2));
            }
        }

        public string PreCalibraionValue3
        {
            get { return preCalibraionValue3; }
            set
            {
                preCalibraionValue3 = value;
                OnPropertyChanged(nameof(PreCalibraionValue3));
            }
        }

        public string PostCalibrationValue1
        {
            get { return postCalibrationValue1; }
            set
            {
                postCalibrationValue1 = value;
                OnPropertyChanged(nameof(PostCalibrationValue1));
            }
        }

        public string PostCalibrationValue2
        {
            get { return postCalibrationValue2; }
            set
            {
                postCalibrationValue2 = value;
                OnPropertyChanged(nameof(PostCalibrationValue2));
            }
        }

        public string PostCalibrationValue3
        {
            get { return postCalibrationValue3; }
            set
            {
                postCalibrationValue3 = value;
                OnPropertyChanged(nameof(PostCalibrationValue3));
            }
        }

        public string Temperature1
        {
            get { return temperature1; }
            set
            {
                temperature1 = value;
                OnPropertyChanged(nameof(Temperature1));
            }
        }

        public string Temperature2
        {
            get { return temperature2; }
            set
            {
                temperature2 = value;
                OnPropertyChanged(nameof(Temperature2));
            }
        }

        public string Temperature3
        {
            get { return temperature3; }
            set
            {
                temperature3 = value;
                OnPropertyChanged(nameof(Temperature3));
            }
        }

        /// <summary>
        /// The stability colours are set only by StabilityStatus, once the first stability reply
        /// for a point arrives.
        /// </summary>
        private Color stabilityColor1;
        public Color StabilityColor1
        {
            get { return stabilityColor1; }
            set
            {
                stabilityColor1 = value;
                OnPropertyChanged(nameof(StabilityColor1));
            }
        }

        private Color stabilityColor2;
        public Color StabilityColor2
        {
            get { return stabilityColor2; }
            set
            {
                stabilityColor2 = value;
                OnPropertyChanged(nameof(StabilityColor2));
            }
        }

        private Color stabilityColor3;
        public Color StabilityColor3
        {
            get { return stabilityColor3; }
            set
            {
                stabilityColor3 = value;
                OnPropertyChanged(nameof(StabilityColor3));
            }
        }

        public bool IsAddCalibPoint
        {
            get { return isAddCalibPoint; }
            set
            {
                isAddCalibPoint = value;
                OnPropertyChanged(nameof(IsAddCalibPoint));
            }
        }

        public bool IsApplyCalibPoint
        {
            get { return isApplyCalibPoint; }
            set
            {
                isApplyCalibPoint = value;
                OnPropertyChanged(nameof(IsApplyCalibPoint));
            }
        }

        public bool IsCompleteCalibPoint
        {
            get { return isCompleteCalibPoint; }
            set
            {
                isCompleteCalibPoint = value;
                OnPropertyChanged(nameof(IsCompleteCalibPoint));
            }
        }

        public bool IsProgressVisible
        {
            get { return isProgressVisible; }
            set
            {
                isProgressVisible = value;
                OnPropertyChanged(nameof(IsProgressVisible));
            }
        }

        public bool IsViewReocrd
        {
            get { return isViewReocrd; }
            set
            {
                isViewReocrd = value;
                OnPropertyChanged(nameof(IsViewReocrd));
            }
        }

        /// <summary>
        /// Commands are created in the constructor; the setters are public, but nothing in this
        /// class replaces them.
        /// </summary>
        public ICommand ApplyCommand { get; set; }
        public ICommand CalcelCommand { get; set; }
        public ICommand RedoCalPointCommand { get; set; } 
        public ICommand AddAnotheCalPointCommand { get; set; }
        public ICommand CompleteCalibraionCommand { get; set; }
        public ICommand StartWiperCommand { get; set; }

        /// <summary>
        /// Validates the active point on a pool thread and, if it passes, stops the polling thread
        /// and applies it. Checks run in order: the standard must parse as a float, must fall
        /// inside that point's sensor range, and the stability text must not be exactly 'Unstable'.
        /// The first two failures hide the progress indicator and show an alert; an unstable point
        /// instead shows an OK/Cancel alert and leaves the indicator visible for
        /// StabilityCheckHandler to resolve.
        /// </summary>
        private void ApplyCalibPoint()
        {
            IsProgressVisible = true;

            Task.Run(() =>
            {
                if (CalibPoint.One == activeCalibPoint)
                {
                    float result;
                    // float.TryParse uses the current culture, so a comma decimal separator is
                    // accepted only where that culture uses it.
                    if (!float.TryParse(StandardValue1, out result))
                    {
                        IsProgressVisible = false;
                        UIMessageController.DisplayCustomAlert("Please enter valid standard value");
                        return;
                    }

                    if (!CheckStandardValueInRange(result, CalibPoint.One))
                    {
                        IsProgressVisible = false;
                        string message = GetStandardValueNotInRangeMessage(CalibPoint.One);
                        UIMessageController.DisplayAlert("Warning", message, "OK");
                        return;
                    }

                    // Exact, case-sensitive comparison; any other stability text, including null
                    // before the first reply, skips the confirmation.
                    if(DataStability1 == UnStable)
                    {
                        UIMessageController.DisplayAlert("Warning", UnstableMessage, "OK", "Cancel", StabilityCheckHandler);
                        return;
                    }
                    // Set before the step runs, so the polling thread stops issuing live requests
                    // while calibration commands are sent.
                    applyCalibPointClicked = true;
                    ApplyStep1Changes();
                }
                else if (CalibPoint.Two == activeCalibPoint)
                {
                    float result;
                    if (!float.TryParse(StandardValue2, out result))
                    {
                        IsProgressVisible = false;
                        UIMessageController.DisplayCustomAlert("Please enter valid standard value");
                        return;
                    }

                    if (!CheckStandardValueInRange(result, CalibPoint.Two))
                    {
                        IsProgressVisible = false;
                        string message = GetStandardValueNotInRangeMessage(CalibPoint.Two);
                        UIMessageController.DisplayAlert("Warning", message, "OK");
                        return;
                    }

                    if (DataStability2 == UnStable)
                    {
                        UIMessageController.DisplayAlert("Warning", UnstableMessage, "OK", "Cancel", StabilityCheckHandler);
                        return;
                    }
                    applyCalibPointClicked = true;
                    ApplyStep2Changes();
                }
                else if (CalibPoint.Three == activeCalibPoint)
                {
                    float result;
                    if (!float.TryParse(StandardValue3, out result))
                    {
                        IsProgressVisible = false;
                        UIMessageController.DisplayCustomAlert("Please enter valid standard value");
                        return;
                    }

                    if (!CheckStandardValueInRange(result, CalibPoint.Three))
                    {
                        IsProgressVisible = false;
                        string message = GetStandardValueNotInRangeMessage(CalibPoint.Three);
                        UIMessageController.DisplayAlert("Warning", message, "OK");
                        return;
                    }

                    if (DataStability3 == UnStable)
                    {
                        UIMessageController.DisplayAlert("Warning", UnstableMessage, "OK", "Cancel", StabilityCheckHandler);
                        return;
                    }
                    applyCalibPointClicked = true;
                    ApplyStep3Changes();
                }
            });
        }

        /// <summary>
        /// Stops the polling thread, re-enables averaging mode on the sensor and raises ViewEvent;
        /// no calibration time is written and the record is not saved.
        /// </summary>
        private void StopCalibration()
        {
            applyCalibPointClicked = true;
            turbidityCalibrationController.EnableAveragingMode();
            ViewEvent?.Invoke();
        }

        /// <summary>
        /// Sends point 1 to the sensor and records it. Only this step starts a new calibration and
        /// disables averaging mode, so point 1 must be applied before 2 and 3; EnableAveragingMode
        /// comes later from SetCalibrationTime or StopCalibration. After sending bucket and value
        /// it requests the post reading, waits for the temporary coefficients and their bounds,
        /// warns if any coefficient is out of bounds, switches the buttons to the add state and
        /// appends a point record.
        /// </summary>
        private void ApplyStep1Changes()
        {
            float result;
            // Parsed again here because StabilityCheckHandler reaches this method later, after the
            // user answers the alert.
            if (!float.TryParse(StandardValue1, out result))
            {
                IsProgressVisible = false;
                UIMessageController.DisplayCustomAlert("Please enter valid standard value");
                return;
            }

            // Buckets are zero-based: points 1, 2 and 3 use buckets 0, 1 and 2, each sent as a
            // single byte.
            int pointBucket = 0;

            var bucketForCommand = new List<byte> { (byte)pointBucket };
            // The standard value goes out as the bytes from ToBytesBigEndian, sent after the
            // bucket command.
            var inputForCommand = result.ToBytesBigEndian();

            turbidityCalibrationController.SetNewCalibration();
            turbidityCalibrationController.DisableAveragingMode();
            turbidityCalibrationController.SetCalibrationBucket(bucketForCommand.ToList());
            turbidityCalibrationController.SetCalibrationInput(inputForCommand.ToList());

            // Requested before the lists are cleared; its reply only touches the
            // PostCalibrationValue properties, not the coefficient lists.
            turbidityCalibrationController.GetTemperaryListData(temperaryListDataHandler);

            // Clearing first is what makes the loops below wait for this point's replies; without
            // it, lists from the previous point would satisfy the loops at once.
            ClearCoeffientsValues();

            turbidityCalibrationController.GetTemperaryCoefficeintsData(tempCoeffiecientsHandler);

            // Re-requests every 300 ms until a non-empty list has arrived; the first request above
            // may already satisfy it.
            while (tempCoEfficients == null || tempCoEfficients.Count == 0)
            {
                turbidityCalibrationController.GetTemperaryCoefficeintsData(tempCoeffiecientsHandler);
                System.Threading.Thread.Sleep(300);
            }

            turbidityCalibrationController.GetCoEfficientsValidaity(coeffiecientsValidityHandler);

            while (coEfficientsRange == null || coEfficientsRange.Count == 0)
            {
                turbidityCalibrationController.GetCoEfficientsValidaity(coeffiecientsValidityHandler);
                System.Threading.Thread.Sleep(300);
            }

            // The warning text lists tempCoEfficients[0] through [5], so this step expects at
            // least six temporary coefficients whenever the check fails.
            if (!CheckCoEfficientsValidity())
            {
                // Marks the session so the final status reads 'Completed with Warnings'; the point
                // is still recorded.
                isWarning = true;
                string message = CoEffiecientRangeMessage + Environment.NewLine;
                message = message + "Temp Coeff.. values" + Environment.NewLine;
                message = message + tempCoEfficients[0].ToString() + Environment.NewLine + tempCoEfficients[1].ToString() + Environment.NewLine; 
                message = message + tempCoEfficients[2].ToString() + Environment.NewLine + tempCoEfficients[3].ToString() + Environment.NewLine;
                message = message + tempCoEfficients[4].ToString() + Environment.NewLine + tempCoEfficients[5].ToString();
                UIMessageController.DisplayAlert("Warning", message, "Ok");
            }

            // Point 1 sets the button flags before recording the point; steps 2 and 3 record first
            // and set the flags after.
            IsApplyCalibPoint = false;
            IsAddCalibPoint = true;
            IsCompleteCalibPoint = false;
            IsProgressVisible = false;

            // Values are copied as strings from the displayed point-1 properties at this moment,
            // with the stability text stored as IsStable.
            var calibPointRecord = new CalibrationPointRecord();
            calibPointRecord.PreCalibrationValue = PreCalibraionValue1;
            calibPointRecord.PostCalibrationValue = PostCalibrationValue1;
            calibPointRecord.IsStable = DataStability1;
            calibPointRecord.Temperature = Temperature1;
            calibPointRecord.CalibrationPointNumber = 1;
            calibPointRecord.StandardValue = StandardValue1;

            calibrationRecord.AddCalibrationPointRecord(calibPointRecord);
        }

        /// <summary>
        /// Point 2 version of ApplyStep1Changes using bucket 1; it neither starts a new calibration
        /// nor changes averaging mode, so it builds on the calibration opened by point 1.
        /// </summary>
        private void ApplyStep2Changes()
        {
            float result;
            if (!float.TryParse(StandardValue2, out result))
            {
                IsProgressVisible = false;
                UIMessageController.DisplayCustomAlert("Please enter valid standard value");
                return;
            }

            int pointBucket = 1;
            var bucketForCommand = new List<byte> { (byte)pointBucket };
            var inputForCommand = result.ToBytesBigEndian();

            turbidityCalibrationController.SetCalibrationBucket(bucketForCommand.ToList());
            turbidityCalibrationController.SetCalibrationInput(inputForCommand.ToList());

            turbidityCalibrationController.GetTemperaryListData(temperaryListDataHandler);

            ClearCoeffientsValues();

            turbidityCalibrationController.GetTemperaryCoefficeintsData(tempCoeffiecientsHandler);

            while (tempCoEfficients == null || tempCoEfficients.Count == 0)
            {
                turbidityCalibrationController.GetTemperaryCoefficeintsData(tempCoeffiecientsHandler);
                System.Threading.Thread.Sleep(300);
            }

            turbidityCalibrationController.GetCoEfficientsValidaity(coeffiecientsValidityHandler);

            while (coEfficientsRange == null || coEfficientsRange.Count == 0)
            {
                turbidityCalibrationController.GetCoEfficientsValidaity(coeffiecientsValidityHandler);
                System.Threading.Thread.Sleep(300);
            }

            if (!CheckCoEfficientsValidity())
            {
                isWarning = true;
                string message = CoEffiecientRangeMessage + Environment.NewLine;
                message = message + "Temp Coeff.. values" + Environment.NewLine;
                message = message + tempCoEfficients[0].ToString() + Environment.NewLine + tempCoEfficients[1].ToString() + Environment.NewLine;
                message = message + tempCoEfficients[2].ToString() + Environment.NewLine + tempCoEfficients[3].ToString() + Environment.NewLine;
                message = message + tempCoEfficients[4].ToString() + Environment.NewLine + tempCoEfficients[5].ToString();
                UIMessageController.DisplayAlert("Warning", message, "Ok");
            }

            var calibPointRecord = new CalibrationPointRecord();
            calibPointRecord.PreCalibrationValue = PreCalibraionValue2;
            calibPointRecord.PostCalibrationValue = PostCalibrationValue2;
            calibPointRecord.IsStable = DataStability2;
            calibPointRecord.Temperature = Temperature2;
            calibPointRecord.CalibrationPointNumber = 2;
            calibPointRecord.StandardValue = StandardValue2;

            calibrationRecord.AddCalibrationPointRecord(calibPointRecord);

            IsApplyCalibPoint = false;
            IsAddCalibPoint = true;
            IsCompleteCalibPoint = false;
            IsProgressVisible = false;
        }

        /// <summary>
        /// Point 3 version using bucket 2, polling every 1000 ms instead of 300; it ends in the
        /// complete state with add hidden, since no fourth point exists.
        /// </summary>
        private void ApplyStep3Changes()
        {
            float result;
            if (!float.TryParse(StandardValue3, out result))
            {
                IsProgressVisible = false;
                UIMessageController.DisplayCustomAlert("Please enter valid standard value");
                return;
            }

            int pointBucket = 2;
            var bucketForCommand = new List<byte> { (byte)pointBucket };
            var inputForCommand = result.ToBytesBigEndian();

            turbidityCalibrationController.SetCalibrationBucket(bucketForCommand.ToList());
            turbidityCalibrationController.SetCalibrationInput(inputForCommand.ToList());

            turbidityCalibrationController.GetTemperaryListData(temperaryListDataHandler);

            ClearCoeffientsValues();

            turbidityCalibrationController.GetTemperaryCoefficeintsData(tempCoeffiecientsHandler);

            while (tempCoEfficients == null || tempCoEfficients.Count == 0)
            {
                turbidityCalibrationController.GetTemperaryCoefficeintsData(tempCoeffiecientsHandler);
                System.Threading.Thread.Sleep(1000);
            }

            turbidityCalibrationController.GetCoEfficientsValidaity(coeffiecientsValidityHandler);

            while (coEfficientsRange == null || coEfficientsRange.Count == 0)
            {
                turbidityCalibrationController.GetCoEfficientsValidaity(coeffiecientsValidityHandler);
                System.Threading.Thread.Sleep(1000);
            }

            if (!CheckCoEfficientsValidity())
            {
                isWarning = true;
                string message = CoEffiecientRangeMessage + Environment.NewLine;
                message = message + "Temp Coeff.. values" + Environment.NewLine;
                message = message + tempCoEfficients[0].ToString() + Environment.NewLine + tempCoEfficients[1].ToString() + Environment.NewLine;
                message = message + tempCoEfficients[2].ToString() + Environment.NewLine + tempCoEfficients[3].ToString() + Environment.NewLine;
                message = message + tempCoEfficients[4].ToString() + Environment.NewLine + tempCoEfficients[5].ToString();
                UIMessageController.DisplayAlert("Warning", message, "Ok");
            }

            var calibPointRecord = new CalibrationPointRecord();
            calibPointRecord.PreCalibrationValue = PreCalibraionValue3;
            calibPointRecord.PostCalibrationValue = PostCalibrationValue3;
            calibPointRecord.IsStable = DataStability3;
            calibPointRecord.Temperature = Temperature3;
            calibPointRecord.CalibrationPointNumber = 3;
            calibPointRecord.StandardValue = StandardValue3;

            calibrationRecord.AddCalibrationPointRecord(calibPointRecord);

            IsApplyCalibPoint = false;
            IsAddCalibPoint = false;
            IsCompleteCalibPoint = true;
            IsProgressVisible = false;
        }

        /// <summary>
        /// Empties the list objects in place rather than replacing them, which also empties
        /// whatever list a handler last assigned to these fields.
        /// </summary>
        private void ClearCoeffientsValues()
        {
            coEfficientsRange.Clear();
            tempCoEfficients.Clear();
        }

        /// <summary>
        /// Checks each temporary coefficient against its own bound pair, read two at a time from
        /// coEfficientsRange: coefficient i uses entries 2i and 2i+1 as low and high. With six
        /// coefficients, twelve bounds are read; for example coefficient 1 at 0.5 with bounds
        /// [2]=0.0 and [3]=1.0 passes. The loop stops at the first failure and returns false; an
        /// empty coefficient list returns true.
        /// </summary>
        private bool CheckCoEfficientsValidity()
        {
            var coEfficientsrangePresent = coEfficientsRange.Any();
            var coEfficientspresent = tempCoEfficients.Any();
            var coEfficientsRangeCount = coEfficientsRange.Count;
            var coEfficientsCount = tempCoEfficients.Count;

            bool inRange = true;

            int coeffindex = 0;
            for (int i = 0; i < tempCoEfficients.Count; i++)
            {
                // C# evaluates arguments left to right, so the first post-increment supplies the
                // low bound and the second supplies the high bound.
                inRange = RangeCheck(tempCoEfficients[i], coEfficientsRange[coeffindex++], coEfficientsRange[coeffindex++]);
                if(!inRange)
                {
                    break;
                }
            }

            return inRange;
        }

        /// <summary>
        /// Inclusive on both ends, so a value equal to either bound counts as in range.
        /// </summary>
        private bool RangeCheck(float value, float lowValue, float highValue)
        {
            return lowValue <= value && value <= highValue;
        }

        /// <summary>
        /// Finishes the session on a pool thread: writes the calibration time to the sensor, asks
        /// for the QC score with up to three retries, re-enables averaging mode, shows the score,
        /// sets the final flags and status, and writes the record. The device type chooses the
        /// instrument type text.
        /// </summary>
        private void SetCalibrationTime()
        {
            Task.Run(() =>
            {
                IsProgressVisible = true;

                // Seconds since the Unix epoch in UTC, truncated to int by the cast, so 90.9
                // elapsed seconds would become 90; the result is then passed through
                // ToBytesBigEndian.
                TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                byte[] timeStamp = ((int)t.TotalSeconds).ToBytesBigEndian();
                turbidityCalibrationController.SetCalibrationTime(timeStamp);

                turbidityCalibrationController.GetCoefficeintsData(coeffiecientsHandler);
                // Cleared so the loop below can tell a fresh reply from the score of an earlier
                // run.
                qcScore = null;
                turbidityCalibrationController.GetQcScore(qcScoreHandler);
                int retrycount = 0;
                // One initial request plus at most three retries 300 ms apart; if none answers,
                // qcScore stays null, the alert shows empty quotes, and the record keeps whatever
                // QcScore it already had.
                while (qcScore == null && retrycount != 3)
                {
                    retrycount++;
                    turbidityCalibrationController.GetQcScore(qcScoreHandler);
                    System.Threading.Thread.Sleep(300);
                }
                // Re-enables the averaging mode that ApplyStep1Changes turned off, once the QC
                // exchange is done.
                turbidityCalibrationController.EnableAveragingMode();

                // Shows the colour name, e.g. 'Green', not the word stored in the record.
                UIMessageController.DisplayCustomAlert("Calibration Complete with QC Score '" + qcScore + "'");

                IsAddCalibPoint = false;
                IsCompleteCalibPoint = false;
                IsApplyCalibPoint = false;
                IsProgressVisible = false;
                IsViewReocrd = true;

                calibrationRecord.CalibrationEndTime = DateTime.UtcNow;
                // Default status; isWarning switches it to the warning text below.
                calibrationRecord.CalibrationStatus = "Completed without Warnings";
                if(isWarning)
                {
                    calibrationRecord.CalibrationStatus = "Completed with Warnings";
                }

                // Device types not listed here leave InstrumentType unset in the record.
                switch (ApplicationState.Instance.RootDeviceTypeForDisplay())
                {
                    case DeviceType.EXOBralevoEchoCTD:
                    case DeviceType.EXOBralevoEchoNonCTD:
                        {
                            calibrationRecord.InstrumentType = "EXOGO";
                            break;
                        }
                    case DeviceType.EXOWSharkEchoNonCTD:
                    case DeviceType.EXOWSharkEchoNonCTDWiper:
                    case DeviceType.EXOWSharkEchoWiper:
                        {
                            calibrationRecord.InstrumentType = "SONDE";
                            break;
                        }
                }
                        
                // Writing happens last, after end time, status and instrument type have been
                // filled in.
                var reader = new CalibrationRecordReaderWriter();
                reader.Write(calibrationRecord);
            });
        }

        /// <summary>
        /// Returns to the apply state and restarts the active point with fresh defaults and a new
        /// polling thread. The standard value resets to the point's default, so any value the user
        /// typed must be entered again.
        /// </summary>
        private void RedoCalPoint()
        {
            IsApplyCalibPoint = true;
            IsAddCalibPoint = false;
            IsCompleteCalibPoint = false;
            if (CalibPoint.One == activeCalibPoint)
            {
                StartCalibPoint1();
            }
            else if (CalibPoint.Two == activeCalibPoint)
            {
                StartCalibPoint2();
            }
            else if (CalibPoint.Three == activeCalibPoint)
            {
                StartCalibPoint3();
            }
        }

        /// <summary>
        /// Moves from point 1 to 2 or from 2 to 3, setting activeCalibPoint before calling the
        /// start method because StartCalibPoint2 and StartCalibPoint3 do not set it. With point 3
        /// active, neither branch runs and only the flags change.
        /// </summary>
        private void AddAnotherCalibPoint()
        {
            IsApplyCalibPoint = true;
            IsAddCalibPoint = false;
            IsCompleteCalibPoint = false;
            if (CalibPoint.One == activeCalibPoint)
            {
                activeCalibPoint = CalibPoint.Two;
                StartCalibPoint2();
            }
            else if (CalibPoint.Two == activeCalibPoint)
            {
                activeCalibPoint = CalibPoint.Three;
                StartCalibPoint3();
            }
        }

        /// <summary>
        /// Body of each point's polling thread: issues stability, pre-calibration and temperature
        /// requests back to back, with no sleep, until applyCalibPointClicked turns true. The flag
        /// is checked again between requests, so at most one more request goes out after apply or
        /// stop sets it.
        /// </summary>
        private void RunTillApplyCalibPointClicked()
        {
            while (!applyCalibPointClicked)
            {
                turbidityCalibrationController.GetStabilityStatus(stabilityHandler);
                if (!applyCalibPointClicked)
                    turbidityCalibrationController.GetTemperaryListDataPre(temperaryListDataHandlerPre);
                if (!applyCalibPointClicked)
                    turbidityCalibrationController.GetTemperatureData(temperatureDataHandler);
            }
        }

        /// <summary>
        /// Callback for the unstable confirmation. Cancel (false) hides the progress indicator and
        /// leaves the point open for another try, with the polling thread still running. OK stops
        /// polling, marks the session with a warning and applies the active point on a pool thread.
        /// </summary>
        private void StabilityCheckHandler(bool result)
        {
            if (!result)
            {
                IsProgressVisible = false;
                return;
            }
            applyCalibPointClicked = true;
            Task.Run(() =>
            {
                isWarning = true;
                if (CalibPoint.One == activeCalibPoint)
                {
                    ApplyStep1Changes();
                }
                else if (CalibPoint.Two == activeCalibPoint)
                {
                    ApplyStep2Changes();
                }
                else if (CalibPoint.Three == activeCalibPoint)
                {
                    ApplyStep3Changes();
                }
            });
        }

        private string GetQCScoreColor(int QCValue)
        {
            switch (QCValue)
            {
                case 0: return "Red";
                case 1: return "Orange";
                case 2: return "Green";
                default: return "White";
            }
        }

        private string GetQCScore(int QCValue)
        {
            switch (QCValue)
            {
                case 0: return "Bad";
                case 1: return "Warning";
                case 2: return "Good";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Forwards straight to the controller; it does not touch the polling flag or any
        /// calibration state.
        /// </summary>
        private void StartWiper()
        {
            turbidityCalibrationController.StartWiper();
        }

        /// <summary>
        /// Returns true only when three ranges are present and the value lies within the chosen
        /// point's Min and Max, inclusive; with Min 0 and Max 10, 10 passes and 10.01 fails. First
        /// throws InvalidOperationException if any point number from 1 to 3 is absent among the
        /// three entries.
        /// </summary>
        private bool CheckStandardValueInRange(float value, CalibPoint calibPoint)
        {
            if (StandardValuesRange == null || StandardValuesRange.Count == 0 || StandardValuesRange.Count != 3)
                return false;


            var calibpoint1 = StandardValuesRange.First(a => a.CalibPoint == 1);
            var calibpoint2 = StandardValuesRange.First(a => a.CalibPoint == 2);
            var calibpoint3 = StandardValuesRange.First(a => a.CalibPoint == 3);

            if (calibPoint == CalibPoint.One)
            {
                if (calibpoint1.Min <= value && value <= calibpoint1.Max)
                    return true;
                else
                    return false;
            }
            else if (calibPoint == CalibPoint.Two)
            {
                if (calibpoint2.Min <= value && value <= calibpoint2.Max)
                    return true;
                else
                    return false;
            }
            else if (calibPoint == CalibPoint.Three)
            {
                if (calibpoint3.Min <= value && value <= calibpoint3.Max)
                    return true;
                else
                    return false;
            }

            return false;
        }

        /// <summary>
        /// Builds the alert text with the chosen point's limits formatted into '[{0} - {1}]', so
        /// Min 0 and Max 10 give 'Valid range is : [0 - 10]'.
        /// </summary>
        private string GetStandardValueNotInRangeMessage(CalibPoint calibPoint)
        {
            var message = "Standard value is outside of acceptable range." + Environment.NewLine;
            message = message + "Valid range is : ";
            string stringFormat = "[{0} - {1}]";

            if (calibPoint == CalibPoint.One)
            {
                var calibpoint1 = StandardValuesRange.First(a => a.CalibPoint == 1);
                message = message + string.Format(stringFormat, calibpoint1.Min, calibpoint1.Max) + Environment.NewLine;
            }
            else if (calibPoint == CalibPoint.Two)
            {
                var calibpoint2 = StandardValuesRange.First(a => a.CalibPoint == 2);
                message = message + string.Format(stringFormat, calibpoint2.Min, calibpoint2.Max) + Environment.NewLine;
            }
            else if (calibPoint == CalibPoint.Three)
            {
                var calibpoint3 = StandardValuesRange.First(a => a.CalibPoint == 3);
                message = message + string.Format(stringFormat, calibpoint3.Min, calibpoint3.Max);
            }

            return message;
        }

        #endregion
    }
}
