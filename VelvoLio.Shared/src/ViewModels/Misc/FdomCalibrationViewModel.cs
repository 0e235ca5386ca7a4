/*
 * Runs a two-point FDOM or TRYP sensor calibration screen. It reads the sensor's serial number,
 * port, supported point count and standard value ranges, then takes the user through point 1 and,
 * if they choose, point 2, before writing a completion time and showing a QC score. Each
 * controller request takes an EventHandler callback, and the handlers unpack GenericDataModel
 * responses into bound properties, sending values to the point 1 or point 2 set according to
 * activeCalibPoint. A background thread polls stability, readings and temperature until Apply sets
 * applyCalibPointClicked, while a separate loop keeps averaging mode disabled until the
 * calibration is stopped or completed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using VelvoLio.Common;
using VelvoLio.Controller.Functionality;
using VelvoLio.Controllers;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Interfaces;
using VelvoLio.Models;
using VelvoLio.Models.ResponseModels;
using Xamarin.Forms;

namespace VelvoLio.Shared.ViewModels.Misc
{
    public partial class FdomCalibrationViewModel : VMBase
    {
        private const string Stable = "Stable";
        /// <summary>
        /// ApplyCalibPoint compares DataStability1 and DataStability2 against this text exactly, so
        /// only a status with this exact casing brings up the unstable confirmation dialog.
        /// </summary>
        private const string UnStable = "Unstable";
        private const string UnstableMessage = "Sensor is unstable";
        /// <summary>
        /// Heads the alert shown when a temperature coefficient falls outside its limit pair; the
        /// alert only warns, and the step still advances the buttons afterwards.
        /// </summary>
        private const string CoEffiecientRangeMessage = "Calibration Exceeds Expected Limits";

        /// <summary>
        /// Volatile because the keep-alive loop in StartAveraingMode reads it on a pool thread
        /// while StopAveragingMode clears it from command handlers.
        /// </summary>
        private volatile bool isAveragingMode;
        /// <summary>
        /// Bucket written by point 1, or -1 before point 1 has been applied. Point 2 must map to a
        /// different bucket, and -1 never equals a byte bucket, so nothing is excluded until point
        /// 1 is applied; StartCalibPoint2 also reads it to pick its default value.
        /// </summary>
        private int usedBucket = -1;

        private readonly FdomParam fdomType;

        /// <summary>
        /// Each field holds one callback that is handed to controller requests; every callback
        /// casts its EventArgs to GenericDataModel and ignores a null Response.
        /// </summary>
        private EventHandler supportedCalibPoints;
        private EventHandler sensorRangeHandler;
        private EventHandler calibrationInputs;
        private EventHandler stabilityHandler;
        private EventHandler fnuDataHandler;
        private EventHandler temperatureDataHandler;
        private EventHandler coeffiecientsHandler;
        private EventHandler tempCoeffiecientsHandler;
        private EventHandler coeffiecientsValidityHandler;
        private EventHandler lastCalibTimeHandler;
        /// <summary>
        /// The plain handler fills the post-calibration values after Apply, and the Pre handler
        /// fills the pre-calibration values while the polling loop runs.
        /// </summary>
        private EventHandler temperaryListDataHandler;
        private EventHandler temperaryListDataHandlerPre;
        private EventHandler qcScoreHandler;

        private readonly IExport logService = DependencyService.Get<IExport>();

        private readonly FdomCalibrationViewController fdomCalibrationViewController;

        public event Action ViewEvent;

        private string standardValueText;
        private string preCalibValueText;
        private string postCalibValueText;

        /// <summary>
        /// One entry per calibration point with CalibPoint, Min and Max; it drives range
        /// validation, bucket selection and the out-of-range message.
        /// </summary>
        private List<SensorRange> standardValuesRange;
        private int calibPoints;
        /// <summary>
        /// Flat list of limit pairs, low then high, one pair per temperature coefficient; it is
        /// cleared before each apply and refilled by CoefficientsValidityData.
        /// </summary>
        private List<float> coEfficientsRange = new List<float>();
        /// <summary>
        /// Temperature coefficients returned after an apply; an empty list means no reply yet,
        /// which the wait loops in the apply steps depend on.
        /// </summary>
        private List<float> tempCoEfficients = new List<float>();

        /// <summary>
        /// Stops the polling thread when true; Apply, the stability confirmation and Stop set it,
        /// and starting a point resets it to false.
        /// </summary>
        public bool applyCalibPointClicked;
        private int currentCalibPoint;
        private int portNumber;

        private string serialNumber;
        private string calibPoint1;
        private string calibPoint2;
        private string standardValue1;
        private string standardValue2;
        private string dataStability1;
        private string dataStability2;
        private string preCalibraionValue1;
        private string preCalibraionValue2;
        private string postCalibrationValue1;
        private string postCalibrationValue2;
        private string temperature1;
        private string temperature2;

        /// <summary>
        /// Chooses which numbered property set the data handlers fill and which apply step runs;
        /// StartCalibPoint1 sets One, and AddAnotherCalibPoint sets Two before starting point 2.
        /// </summary>
        private CalibPoint activeCalibPoint;

        /// <summary>
        /// Button visibility moves Apply, then Add after point 1, Apply again, Complete after point
        /// 2, and nothing after completion.
        /// </summary>
        private bool isAddCalibPoint;
        private bool isApplyCalibPoint;
        private bool isCompleteCalibPoint;
        /// <summary>
        /// Holds a color name for the last QC score, not the number; null means no score has
        /// arrived yet, which SetCalibrationTime waits on.
        /// </summary>
        private string qcScore;
        private bool isProgressVisible;
        private bool isViewReocrd;

        public ICommand ApplyCommand { set; get; }
        public ICommand CalcelCommand { set; get; }
        public ICommand RedoCalPointCommand { set; get; }
        public ICommand AddAnotheCalPointCommand { set; get; }
        public ICommand CompleteCalibraionCommand { set; get; }
        public ICommand StartWiperCommand { set; get; }

        public string SerialNumber
        {
            set
            {
                serialNumber = value;
                OnPropertyChanged("SerialNumber");
            }

            get => serialNumber;
        }

        public int SupportedCalibPoints
        {
            set
            {
                calibPoints = value;
                OnPropertyChanged("SupportedCalibPoints");
            }

            get => calibPoints;
        }

        public List<SensorRange> StandardValuesRange
        {
            set
            {
                standardValuesRange = value;
                OnPropertyChanged("StandardValuesRange");
            }

            get => standardValuesRange;
        }

        public int CurrentCalibPoint
        {
            set
            {
                currentCalibPoint = value;
                OnPropertyChanged("CurrentCalibPoint");
            }
            get => currentCalibPoint;
        }

        public int PortNumber
        {
            set
            {
                portNumber = value;
                OnPropertyChanged("PortNumber");
            }

            get => portNumber;
        }

        public string CalibPoint1
        {
            set
            {
                calibPoint1 = value;
                OnPropertyChanged("CalibPoint1");
            }
            get => calibPoint1;
        }

        public string CalibPoint2
        {
            set
            {
                calibPoint2 = value;
                OnPropertyChanged("CalibPoint2");
            }
            get => calibPoint2;
        }

        public string StandardValue1
        {
            set
            {
                standardValue1 = value;
                OnPropertyChanged("StandardValue1");
            }
            get => standardValue1;
        }

        public string StandardValue2
        {
            set
            {
                standardValue2 = value;
                OnPropertyChanged("StandardValue2");
            }
            get => standardValue2;
        }

        public string DataStability1
        {
            set
            {
                dataStability1 = value;
                OnPropertyChanged("DataStability1");
            }
            get => dataStability1;
        }

        public string DataStability2
        {
            set
            {
                dataStability2 = value;
                OnPropertyChanged("DataStability2");
            }
            get => dataStability2;
        }

        public string PreCalibraionValue1
        {
            set
            {
                preCalibraionValue1 = value;
                OnPropertyChanged("PreCalibraionValue1");
            }
            get => preCalibraionValue1;
        }

        public string PreCalibraionValue2
        {
            set
            {
                preCalibraionValue2 = value;
                OnPropertyChanged("PreCalibraionValue2");
            }
            get => preCalibraionValue2;
        }

        public string PostCalibrationValue1
        {
            set
            {
                postCalibrationValue1 = value;
                OnPropertyChanged("PostCalibrationValue1");
            }
            get => postCalibrationValue1;
        }

        public string PostCalibrationValue2
        {
            set
            {
                postCalibrationValue2 = value;
                OnPropertyChanged("PostCalibrationValue2");
            }
            get => postCalibrationValue2;
        }

        public string Temperature1
        {
            set
            {
                temperature1 = value;
                OnPropertyChanged("Temperature1");
            }
            get => temperature1;
        }

        public string Temperature2
        {
            set
            {
                temperature2 = value;
                OnPropertyChanged("Temperature2");
            }
            get => temperature2;
        }

        private Color stabilityColor1;
        public Color StabilityColor1
        {
            set
            {
                stabilityColor1 = value;
                OnPropertyChanged("StabilityColor1");
            }
            get => stabilityColor1;
        }

        private Color stabilityColor2;
        public Color StabilityColor2
        {
            set
            {
                stabilityColor2 = value;
                OnPropertyChanged("StabilityColor2");
            }
            get => stabilityColor2;
        }

        public bool IsAddCalibPoint
        {
            set
            {
                isAddCalibPoint = value;
                OnPropertyChanged("IsAddCalibPoint");
            }

            get => isAddCalibPoint;
        }

        public bool IsApplyCalibPoint
        {
            set
            {
                isApplyCalibPoint = value;
                OnPropertyChanged("IsApplyCalibPoint");
            }

            get => isApplyCalibPoint;
        }

        public bool IsCompleteCalibPoint
        {
            set
            {
                isCompleteCalibPoint = value;
                OnPropertyChanged("IsCompleteCalibPoint");
            }
            get => isCompleteCalibPoint;
        }

        public bool IsProgressVisible
        {
            set
            {
                isProgressVisible = value;
                OnPropertyChanged("IsProgressVisible");
            }

            get => isProgressVisible;
        }

        public bool IsViewReocrd
        {
            set
            {
                isViewReocrd = value;
                OnPropertyChanged("IsViewReocrd");
            }
            get => isViewReocrd;
        }

        public string StandardValueText
        {
            set
            {
                standardValueText = value;
                OnPropertyChanged("StandardValueText");
            }
            get => standardValueText;
        }

        public string PreCalibValueText
        {
            set
            {
                preCalibValueText = value;
                OnPropertyChanged("PreCalibValueText");
            }
            get => preCalibValueText;
        }

        public string PostCalibValueText
        {
            set
            {
                postCalibValueText = value;
                OnPropertyChanged("PostCalibValueText");
            }
            get => postCalibValueText;
        }

        public FdomCalibrationViewModel(FdomParam fdomType)
        {
            this.fdomType = fdomType;
            fdomCalibrationViewController = new FdomCalibrationViewController(fdomType);

            // Labels carry the FdomParam name, so the column headings show which quantity is being
            // calibrated.
            StandardValueText = $"STD Value ({fdomType})";
            PreCalibValueText = $"Pre Calib Value({fdomType})";
            PostCalibValueText = $"Post Calib Value({fdomType})";

            // Sets the field directly, so no change notification fires; -1 is the sentinel that
            // DisplayFdomSensorInfo polls on until the sensor reports its point count.
            calibPoints = -1;
            IsApplyCalibPoint = true;
            IsAddCalibPoint = false;
            IsCompleteCalibPoint = false;
            IsViewReocrd = false;
            // Cancel ends the session, and Complete writes the calibration time and fetches the QC
            // score.
            ApplyCommand = new Command(ApplyCalibPoint);
            CalcelCommand = new Command(StopCalibration);
            AddAnotheCalPointCommand = new Command(AddAnotherCalibPoint);
            RedoCalPointCommand = new Command(RedoCalPoint);
            CompleteCalibraionCommand = new Command(SetCalibrationTime);
            StartWiperCommand = new Command(StartWiper);
            
            // Storing each handler in a field means the same delegate instance goes to every
            // repeated controller request.
            supportedCalibPoints += SupportedCalibrationPoints;
            sensorRangeHandler += SensorRangeHandler;
            calibrationInputs += calibrationInputs;
            stabilityHandler += StabilityStatus;
            fnuDataHandler += FnuData;
            temperatureDataHandler += TemperatureData;
            coeffiecientsHandler += CoefficientsData;
            coeffiecientsValidityHandler += CoefficientsValidityData;
            tempCoeffiecientsHandler += TempCoefficientsData;
            lastCalibTimeHandler += LastCalibTime;
            qcScoreHandler += QcScoreData;
            temperaryListDataHandler += GetTemperaryListData;
            temperaryListDataHandlerPre += GetTemperaryListDataPre;
            // Setup starts on a background task, so the constructor returns while the progress
            // indicator is shown.
            DisplayFdomSensorInfo();
        }

        private void DisplayFdomSensorInfo()
        {
            IsProgressVisible = true;
            // Runs off the UI thread because the wait loops below block; property setters raise
            // change notifications from this thread.
            Task.Run(() =>
            {
            SerialNumber = fdomCalibrationViewController.GetFdomSensorSerialNo();
            PortNumber = fdomCalibrationViewController.GetFdomSensorPortNumber();

            fdomCalibrationViewController.GetSupportedCalibrationPoints(supportedCalibPoints);
            fdomCalibrationViewController.GetSensorRange(sensorRangeHandler);

                // Re-requests every 300 ms until the handler replaces -1; there is no attempt
                // limit, so setup waits as long as the sensor gives no answer.
                while (this.SupportedCalibPoints == -1)
                {
                    fdomCalibrationViewController.GetSupportedCalibrationPoints(supportedCalibPoints);
                    Thread.Sleep(300);
                }

                // A reply with an empty range list keeps this loop going, because
                // SensorRangeHandler still stores it.
                while (StandardValuesRange == null || StandardValuesRange.Count == 0)
                {
            fdomCalibrationViewController.GetSensorRange(sensorRangeHandler);
                    Thread.Sleep(300);
                }

            // The reply goes to CoefficientsData, which only logs the current coefficients.
            fdomCalibrationViewController.GetCoefficeintsData(coeffiecientsHandler);

            // The new calibration is started before averaging is disabled and point 1 begins
            // polling.
            fdomCalibrationViewController.SetNewCalibration();
                StartAveraingMode();
                IsProgressVisible = false;
            StartCalibPoint1();
            });
        }

        #region Calibration Point Starting

        /// <summary>
        /// Also used by Redo, so a redone point 1 resets its standard value to 0.00 and its post
        /// value to Pending.
        /// </summary>
        private void StartCalibPoint1()
        {
            CalibPoint1 = "1";
            StandardValue1 = "0.00";
            CurrentCalibPoint = 1;
            applyCalibPointClicked = false;
            // Sending data to the point 1 properties must happen before the polling thread starts,
            // or the first readings would land in the wrong set.
            activeCalibPoint = CalibPoint.One;
            PostCalibrationValue1 = "Pending...";

            // A fresh polling thread starts each time a point starts; it ends once
            // applyCalibPointClicked becomes true.
            var cargTest = new Thread(RunTillApplyCalibPointClicked);
            cargTest.Start();
        }

        /// <summary>
        /// Does not set activeCalibPoint; callers must already have set it to Two, as
        /// AddAnotherCalibPoint does and as RedoCalPoint checks.
        /// </summary>
        private void StartCalibPoint2()
        {
            CalibPoint2 = "2";
            // Default by sensor type: FDOM gives 100.00 and TRYP gives 300.00; any other FdomParam
            // value leaves StandardValue2 as it was.
            if (fdomType == FdomParam.FDOM)
            {
                StandardValue2 = "100.00";
            }
            else if (fdomType == FdomParam.TRYP)
            {
                StandardValue2 = "300.00";
            }

            // When point 1 landed in bucket 1, the default becomes 0.00 and overrides the type
            // default.
            if (usedBucket == 1)
            {
                StandardValue2 = "0.00";
            }

            CurrentCalibPoint = 2;
            applyCalibPointClicked = false;
            PostCalibrationValue2 = "Pending...";

            var cargTest = new Thread(RunTillApplyCalibPointClicked);
            cargTest.Start();
        }
        #endregion

        /// <summary>
        /// Each round asks for stability, the pre-calibration reading through the Pre list handler,
        /// and temperature. The flag is checked again before each request, so at most one more
        /// request goes out after Apply sets it. No sleep is placed between rounds.
        /// </summary>
        private void RunTillApplyCalibPointClicked()
        {
            while (!applyCalibPointClicked)
            {
                fdomCalibrationViewController.GetStabilityStatus(stabilityHandler);
                if(!applyCalibPointClicked)
                fdomCalibrationViewController.GetTemperaryListData(temperaryListDataHandlerPre);

                if(!applyCalibPointClicked)
                fdomCalibrationViewController.GetTemperatureData(temperatureDataHandler);
            }
        }

        #region DataHandlers
        private void SupportedCalibrationPoints(object sender, EventArgs e)
        {
            var calibData = (GenericDataModel) e;
            if (calibData.Response != null)
            {
                // The unboxing cast needs Response to hold a boxed int; a boxed value of another
                // numeric type would throw here.
                SupportedCalibPoints = (int) calibData.Response;
            }
        }

        private void CoefficientsData(object sender, EventArgs e)
        {
            var calibData = (GenericDataModel) e;
            if (calibData.Response != null)
            {
                var coEfficientsData = (List<float>) calibData.Response;
                if (coEfficientsData != null && coEfficientsData.Any())
                {
                    logService.Log("user CoEfficients");
                    for (int i = 0; i < coEfficientsData.Count; i++)
                    {
                        logService.Log(coEfficientsData[i].ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the limit list only when the reply is non-empty; an empty reply leaves the
        /// cleared list empty, so the wait loop in the apply step asks again.
        /// </summary>
        private void CoefficientsValidityData(object sender, EventArgs e)
        {
            var calibData = (GenericDataModel) e;
            if (calibData.Response != null)
            {
                var coEfficientsData = (List<float>) calibData.Response;
                if (coEfficientsData != null && coEfficientsData.Any())
                {
                    coEfficientsRange = coEfficientsData;
                }
            }
        }

        private void TempCoefficientsData(object sender, EventArgs e)
        {
            var calibData = (GenericDataModel) e;
            if (calibData.Response != null)
            {
                var coEfficientsData = (List<float>) calibData.Response;
                if (coEfficientsData != null && coEfficientsData.Any())
                {
                    // Storing a non-empty list is what ends the wait loop in ApplyStep1Changes and
                    // ApplyStep2Changes.
                    tempCoEfficients = coEfficientsData;
                    logService.Log("Temp Coefficients");
                    for (int i = 0; i < coEfficientsData.Count; i++)
                    {
                        logService.Log(coEfficientsData[i].ToString());
                    }
                }
            }
        }

        private void SensorRangeHandler(object sender, EventArgs e)
        {
            var calibData = (GenericDataModel) e;
            if (calibData.Response != null)
            {
                // A null Response leaves the previous list in place.
                StandardValuesRange = (List<SensorRange>) calibData.Response;
            }
        }

        /* On Sucessfull 2 Point Calibration App will return QC Score. Using this score colour will be display. */
        private void QcScoreData(object sender, EventArgs e)
        {
            var calibData = (GenericDataModel) e;
            if (calibData.Response != null)
            {
                var qcScpreStatus = (byte) (calibData.Response as QCModel).QCScore;
                // Storing any non-null color name ends the retry loop in SetCalibrationTime.
                qcScore = GetQCScoreColor(qcScpreStatus);
            }
        }

        /// <summary>
        /// Maps the score to a color name, for example 2 gives Green; any value outside 0 to 2
        /// gives White.
        /// </summary>
        private string GetQCScoreColor(int QCValue)
        {
            switch (QCValue)
            {
                case 0:
                    return "Red";
                case 1:
                    return "Orange";
                case 2:
                    return "Green";
                default:
                    return "White";
            }
        }

        private void CalibrationInputs(object sender, EventArgs e)
        {
            var calibData = (GenericDataModel)e;
            if (calibData.Response != null)
            {
            }
        }

        private void LastCalibTime(object sender, EventArgs e)
        {
            var calibData = (GenericDataModel) e;
            if (calibData.Response != null)
            {
                var time = (DateTime) calibData.Response;

                if (CalibPoint.One == activeCalibPoint)
                {
                }
                else if (CalibPoint.Two == activeCalibPoint)
                {
                }
            }
        }

        /// <summary>
        /// The color starts Green and turns Red only for a case-insensitive match of "unstable";
        /// any other status text stays green, and the text itself is shown as received.
        /// </summary>
        private void StabilityStatus(object sender, EventArgs e)
        {
            var data = (GenericDataModel) e;
            if (data.Response != null)
            {
                var status = (string) data.Response;

                if (CalibPoint.One == activeCalibPoint)
                {
                    StabilityColor1 = Color.Green;
                    DataStability1 = status;
                    if (status.ToLower() == "unstable")
                        StabilityColor1 = Color.Red;
                }                    
                else if (CalibPoint.Two == activeCalibPoint)
                {
                    StabilityColor2 = Color.Green;
                    DataStability2 = status;
                    if (status.ToLower() == "unstable")
                        StabilityColor2 = Color.Red;
                }
            }
        }

        private void FnuData(object sender, EventArgs e)
        {
            var calibData = (GenericDataModel) e;
            if (calibData.Response != null)
            {
                var fnuData = (List<float>) calibData.Response;
                if (CalibPoint.One == activeCalibPoint)
                {
                    if (fnuData != null && fnuData.Any())
                    {
                        // Only the first list element is shown, with two decimals; for example,
                        // 12.3456 is shown as 12.35.
                        PreCalibraionValue1 = fnuData[0].ToString("0.00");
                    }
                }
                else if (CalibPoint.Two == activeCalibPoint)
                {
                    if (fnuData != null && fnuData.Any())                     
                        PreCalibraionValue2 = fnuData[0].ToString("0.00");
                }
            }
        }

        /// <summary>
        /// Temperature is shown with three decimals, for example 21.4 becomes 21.400; the apply
        /// steps parse this text back, so the temperature sent is the rounded value.
        /// </summary>
        private void TemperatureData(object sender, EventArgs e)
        {
            var calibData = (GenericDataModel) e;
            if (calibData.Response != null)
            {
                var temperatureData = (List<float>) calibData.Response;
                if (CalibPoint.One == activeCalibPoint)
                {
                    if (temperatureData != null && temperatureData.Any())
                        Temperature1 = temperatureData[0].ToString("0.000");
                }
                else if (CalibPoint.Two == activeCalibPoint)
                {
                    if (temperatureData != null && temperatureData.Any())
                        Temperature2 = temperatureData[0].ToString("0.000");
                }
            }
        }

        /// <summary>
        /// After Apply, the first element becomes the post-calibration value. N2 adds group
        /// separators by culture, so 1234.5 shows as 1,234.50 under en-US.
        /// </summary>
        private void GetTemperaryListData(object sender, EventArgs e)
        {
            var calibData = (GenericDataModel) e;
            if (calibData.Response != null)
            {
                var temperatureData = (List<float>) calibData.Response;
                if (CalibPoint.One == activeCalibPoint)
                {
                    if (temperatureData != null && temperatureData.Any())
                        PostCalibrationValue1 = temperatureData[0].ToString("N2");
                }
                else if (CalibPoint.Two == activeCalibPoint)
                {
                    if (temperatureData != null && temperatureData.Any())
                        PostCalibrationValue2 = temperatureData[0].ToString("N2");
                }
            }
        }

        /// <summary>
        /// Fills the pre-calibration value while polling, in the same N2 format, and overwrites
        /// whatever FnuData would have written to the same property.
        /// </summary>
        private void GetTemperaryListDataPre(object sender, EventArgs e)
        {
            var calibData = (GenericDataModel)e;
            if (calibData.Response != null)
            {
                var temperatureData = (List<float>)calibData.Response;
                if (CalibPoint.One == activeCalibPoint)
                {
                    if (temperatureData != null && temperatureData.Any())
                        PreCalibraionValue1 = temperatureData[0].ToString("N2");
                }
                else if (CalibPoint.Two == activeCalibPoint)
                {
                    if (temperatureData != null && temperatureData.Any())
                        PreCalibraionValue2 = temperatureData[0].ToString("N2");
                }
            }
        }
        #endregion

        /// <summary>
        /// Checks run in this order: parse, range, a distinct bucket for point 2 only, then
        /// stability. Each failure except instability hides progress and returns with polling still
        /// running, so readings keep updating for another try.
        /// </summary>
        private void ApplyCalibPoint()
        {
            IsProgressVisible = true;
            Task.Run(() =>
            {
            if (CalibPoint.One == activeCalibPoint)
            {
                // TryParse uses the current culture, so the decimal separator typed must match it.
                if (!float.TryParse(StandardValue1, out float standardValue))
                {
                    IsProgressVisible = false;
                    UIMessageController.DisplayCustomAlert("Please enter valid standard value");
                    return;
                }

                if (!CheckStandardValueInRange(standardValue))
                {
                    IsProgressVisible = false;
                    UIMessageController.DisplayAlert("Warning", GetStandardValueNotInRangeMessage(), "OK");
                    return;
                }

                if (DataStability1 == UnStable)
                {
                    // Progress stays visible and the flag stays false while the dialog is open;
                    // StabilityCheckHandler either continues the step or hides progress.
                    UIMessageController.DisplayAlert("Warning", UnstableMessage, "OK", "Cancel", StabilityCheckHandler);
                    return;
                }

                // Setting the flag before the step stops the polling loop, so the displayed
                // readings stop changing while they are submitted.
                applyCalibPointClicked = true;
                ApplyStep1Changes();
            }
            else if (CalibPoint.Two == activeCalibPoint)
            {
                if (!float.TryParse(StandardValue2, out float standardValue))
                {
                    IsProgressVisible = false;
                    UIMessageController.DisplayCustomAlert("Please enter valid standard value");
                    return;
                }

                if (!CheckStandardValueInRange(standardValue))
                {
                    IsProgressVisible = false;
                    UIMessageController.DisplayAlert("Warning", GetStandardValueNotInRangeMessage(), "OK");
                    return;
                }

                // For example, with ranges 0 to 10 for point 1 and 90 to 110 for point 2, and
                // point 1 at 0.00 (bucket 0), a point 2 value of 5 is rejected and 100 is
                // accepted.
                if (!IsValidStandard(standardValue, usedBucket))
                {
                    IsProgressVisible = false;
                    var message = "The standard value is not unique";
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
            });
        }

        private void ApplyStep1Changes()
        {
            // Waits 3 s after the polling loop was told to stop before reading Temperature1 and
            // StandardValue1.
            Thread.Sleep(3000);
            bool standardValue1 = float.TryParse(StandardValue1, out float standardValue);

            // Temperature is validated before the standard value here, so an invalid temperature
            // is reported first.
            if (!float.TryParse(Temperature1, out float temperature))
            {
                IsProgressVisible = false;
                UIMessageController.DisplayCustomAlert("Please enter valid temperature value");
                return;
            }

            if (!standardValue1)
            {
                IsProgressVisible = false;
                UIMessageController.DisplayCustomAlert("Please enter valid standard value");
                return;
            }

            logService.Log("Step1 Start");
            // Each point's bucket comes from the range its standard value falls in; point 2 uses
            // the same mapping.
            var bucketNumber = GetBucketNumber(standardValue);

            // The bucket goes as its own one-byte list, and it is set before the calibration input
            // is sent.
            var bucketInputs = new List<byte> {bucketNumber};
            // The input is the standard value's big-endian bytes followed by the temperature's
            // big-endian bytes.
            var calibInputs = standardValue.ToBytesBigEndian().ToList();
            var temperatureBytes = temperature.ToBytesBigEndian();

            calibInputs.AddRange(temperatureBytes);
            fdomCalibrationViewController.SetCalibrationBucket(bucketInputs.ToList());
            fdomCalibrationViewController.SetCalibrationInput(calibInputs.ToList());

            // Remembered so that point 2's uniqueness check and its default value can use it.
            usedBucket = bucketNumber;
            // The reply fills PostCalibrationValue1 through the post-value handler.
            fdomCalibrationViewController.GetTemperaryListData(temperaryListDataHandler);

            // Clearing both lists first makes the loops below wait for fresh replies instead of
            // passing on values from an earlier apply.
            ClearCoeffientsValues();
            fdomCalibrationViewController.GetTemperaryCoefficeintsData(tempCoeffiecientsHandler);
            // Polls every 300 ms with no attempt limit until the temperature coefficient handler
            // stores a non-empty list.
            while (tempCoEfficients == null || tempCoEfficients.Count == 0)
            {
                fdomCalibrationViewController.GetTemperaryCoefficeintsData(tempCoeffiecientsHandler);
                Thread.Sleep(300);
            }

            fdomCalibrationViewController.GetCoEfficientsValidaity(coeffiecientsValidityHandler);
            while (coEfficientsRange == null || coEfficientsRange.Count == 0)
            {
                fdomCalibrationViewController.GetCoEfficientsValidaity(coeffiecientsValidityHandler);
                Thread.Sleep(300);
            }

            // A failed check only warns. The message reads tempCoEfficients[0] and [1], so it
            // needs at least two coefficients.
            if (!CheckCoEfficientsValidity())
            {
                var message = CoEffiecientRangeMessage + Environment.NewLine;
                message += "Temp Coeff.. values" + Environment.NewLine;
                message += tempCoEfficients[0] + Environment.NewLine + tempCoEfficients[1] + Environment.NewLine;
                UIMessageController.DisplayAlert("Warning", message, "Ok");
            }

            logService.Log("Step1 End");
            // Point 1 is done, so the buttons now offer adding the second point.
            IsApplyCalibPoint = false;
            IsAddCalibPoint = true;
            IsCompleteCalibPoint = false;

            IsProgressVisible = false;

            var model = new CalibrationPointRecord
            {
                PreCalibrationValue = PreCalibraionValue1,
                PostCalibrationValue = PostCalibrationValue1,
                IsStable = DataStability1,
                Temperature = Temperature1,
                CalibrationPointNumber = 1,
                StandardValue = StandardValue1
            };
        }

        /// <summary>
        /// Mirrors ApplyStep1Changes, except the buttons then offer only Complete.
        /// </summary>
        private void ApplyStep2Changes()
        {
            Thread.Sleep(3000);
            // Unlike point 1, the standard value is validated before the temperature.
            if (!float.TryParse(StandardValue2, out float standardValue))
            {
                IsProgressVisible = false;
                UIMessageController.DisplayCustomAlert("Please enter valid standard value");
                return;
            }

            if (!float.TryParse(Temperature2, out float temperature))
            {
                IsProgressVisible = false;
                UIMessageController.DisplayCustomAlert("Please enter valid temperature value");
                return;
            }

            logService.Log("Step2 Start");
            // Point 2 writes to the bucket its standard value maps to.
            var bucketInputs = new List<byte> {GetBucketNumber(standardValue)};
            var calibInputs = standardValue.ToBytesBigEndian().ToList();
            var temperatureBytes = temperature.ToBytesBigEndian();

            calibInputs.AddRange(temperatureBytes);
            fdomCalibrationViewController.SetCalibrationBucket(bucketInputs.ToList());
            fdomCalibrationViewController.SetCalibrationInput(calibInputs.ToList());
            // The reply fills PostCalibrationValue2; usedBucket is left at point 1's bucket here.
            fdomCalibrationViewController.GetTemperaryListData(temperaryListDataHandler);

            ClearCoeffientsValues();
            fdomCalibrationViewController.GetTemperaryCoefficeintsData(tempCoeffiecientsHandler);
            while (tempCoEfficients == null || tempCoEfficients.Count == 0)
            {
                fdomCalibrationViewController.GetTemperaryCoefficeintsData(tempCoeffiecientsHandler);
                Thread.Sleep(300);
            }

            fdomCalibrationViewController.GetCoEfficientsValidaity(coeffiecientsValidityHandler);
            while (coEfficientsRange == null || coEfficientsRange.Count == 0)
            {
                fdomCalibrationViewController.GetCoEfficientsValidaity(coeffiecientsValidityHandler);
                Thread.Sleep(300);
            }

            if (!CheckCoEfficientsValidity())
            {
                var message = CoEffiecientRangeMessage + Environment.NewLine;
                message += "Temp Coeff.. values" + Environment.NewLine;
                message += tempCoEfficients[0] + Environment.NewLine + tempCoEfficients[1] + Environment.NewLine;
                UIMessageController.DisplayAlert("Warning", message, "Ok");
            }

            logService.Log("Step2 End");
            // After point 2 the buttons offer only Complete.
            IsApplyCalibPoint = false;
            IsAddCalibPoint = false;
            IsCompleteCalibPoint = true;

            IsProgressVisible = false;

            var model = new CalibrationPointRecord
            {
                PreCalibrationValue = PreCalibraionValue2,
                PostCalibrationValue = PostCalibrationValue2,
                IsStable = DataStability2,
                Temperature = Temperature2,
                CalibrationPointNumber = 2,
                StandardValue = StandardValue2
            };
        }

        /// <summary>
        /// Compares a byte bucket with an int, so the -1 that means no point applied never matches
        /// and the value passes.
        /// </summary>
        private bool IsValidStandard(float standardValue, int usedBucketNumber)
        {
            byte bucketNumber = GetBucketNumber(standardValue);

            return bucketNumber != usedBucketNumber;
        }

        /// <summary>
        /// Reads the backing field directly and scans ranges in list order; the first range
        /// containing the value wins and gives CalibPoint minus 1. For example, 100 inside a range
        /// with CalibPoint 2 gives bucket 1. No match returns 0, the same result as the first
        /// point's range.
        /// </summary>
        private byte GetBucketNumber(float standardValue)
        {
            byte bucketNumber = 0;

            foreach (var range in standardValuesRange)
            {
                if (range.Min <= standardValue && standardValue <= range.Max)
                {
                    bucketNumber = (byte) (range.CalibPoint - 1);
                    return bucketNumber;
                }
            }

            return bucketNumber;
        }

        /// <summary>
        /// Pairs each temperature coefficient with two consecutive limits: with coefficients [a, b]
        /// and limits [l0, h0, l1, h1], a is checked against l0 to h0 and b against l1 to h1. The
        /// counter goes up by two per coefficient. An empty coefficient list returns true, and the
        /// limit list needs two entries per coefficient for the indexing to stay in range.
        /// </summary>
        private bool CheckCoEfficientsValidity()
        {
            var coEfficientsExists = coEfficientsRange.Any();
            var tempCoEfficientsExists = tempCoEfficients.Any();

            var countRange = coEfficientsRange.Count;
            var countTempCoEff = tempCoEfficients.Count;
            var checkCoEffValidity = true;
            var counterCoEffFactor = 0;

            for (int i = 0; i < tempCoEfficients.Count; i++)
            {
                // Arguments are evaluated left to right, so the first post-increment reads the low
                // limit and the second reads the high limit.
                checkCoEffValidity = RangeCheck(tempCoEfficients[i], coEfficientsRange[counterCoEffFactor++],
                    coEfficientsRange[counterCoEffFactor++]);

                if (!checkCoEffValidity)
                {
                    break;
                }
            }

            return checkCoEffValidity;
        }

        /// <summary>
        /// Both bounds are inclusive, so a value equal to a limit passes.
        /// </summary>
        private bool RangeCheck(float value, float lowValue, float highValue)
        {
            return lowValue <= value && value <= highValue;
        }

        /// <summary>
        /// Clears the current list objects in place, so the wait loops see them as empty until the
        /// handlers store new lists.
        /// </summary>
        private void ClearCoeffientsValues()
        {
            coEfficientsRange.Clear();
            tempCoEfficients.Clear();
        }

        /// <summary>
        /// Returns false when ranges are missing or their count differs from SupportedCalibPoints;
        /// for example, two supported points with three ranges rejects every value. Otherwise a
        /// value inside the range for point 1 or point 2 is accepted, and any other ranges are
        /// ignored.
        /// </summary>
        private bool CheckStandardValueInRange(float value)
        {
            if (StandardValuesRange == null || StandardValuesRange.Count == 0
                                            || StandardValuesRange.Count != SupportedCalibPoints)
            {
                return false;
            }

            // First needs entries with CalibPoint 1 and 2 to exist.
            var range_1 = StandardValuesRange.First(a => a.CalibPoint == 1);
            var range_2 = StandardValuesRange.First(a => a.CalibPoint == 2);

            if (range_1.Min <= value && value <= range_1.Max)
                return true;

            if (range_2.Min <= value && value <= range_2.Max)
                return true;

            return false;
        }

        /// <summary>
        /// Lists the ranges for points 1 and 2 only, so it needs entries for both.
        /// </summary>
        private string GetStandardValueNotInRangeMessage()
        {
            var range_1 = StandardValuesRange.First(a => a.CalibPoint == 1);
            var range_2 = StandardValuesRange.First(a => a.CalibPoint == 2);

            var message = "Standard value is outside of acceptable range" + Environment.NewLine;
            message += "Valid range(s) include:" + Environment.NewLine;
            // For example, Min 0 and Max 10 are formatted as [0 - 10].
            var standardRange = "[{0} - {1}]";
            message += string.Format(standardRange, range_1.Min, range_1.Max) + Environment.NewLine;
            message += string.Format(standardRange, range_2.Min, range_2.Max);

            return message;
        }

        /// <summary>
        /// Gets the answer from the unstable dialog. OK sets the flag and runs the active point's
        /// step on a new task; Cancel only hides progress, so polling continues and Apply can be
        /// pressed again.
        /// </summary>
        private void StabilityCheckHandler(bool result)
        {
            if (result)
            {
                applyCalibPointClicked = true;
                Task.Run(() =>
                {
                if (CalibPoint.One == activeCalibPoint)
                {
                    ApplyStep1Changes();
                }
                else if (CalibPoint.Two == activeCalibPoint)
                {
                    ApplyStep2Changes();
                }
                });
            }
            else
            {
                IsProgressVisible = false;
            }
        }

        /// <summary>
        /// Setting the flag ends any polling thread, averaging mode is restored, and ViewEvent
        /// fires only when a subscriber is attached.
        /// </summary>
        private void StopCalibration()
        {
            applyCalibPointClicked = true;
            StopAveragingMode();
            ViewEvent?.Invoke();
        }

        /// <summary>
        /// After point 1, the active point switches to Two before StartCalibPoint2, so new readings
        /// fill the second-point properties; at point 2 only the button flags change.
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
            }
        }

        private void SetCalibrationTime()
        {
            Task.Run(() =>
            {
            IsProgressVisible = true;

            // Seconds since the Unix epoch in UTC, truncated to an int and sent in big-endian byte
            // order.
            var elapsedTime = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var elapsedTimeBytes = ((int)elapsedTime.TotalSeconds).ToBytesBigEndian();

            fdomCalibrationViewController.SetCalibrationTime(elapsedTimeBytes);
            // The reply goes to CoefficientsData, which only logs the coefficients.
            fdomCalibrationViewController.GetCoefficeintsData(coeffiecientsHandler);
            // The score is cleared and the request repeated up to three times, 300 ms apart, until
            // the handler stores a fresh score, so the alert below shows the score for this
            // calibration.
            qcScore = null;
            fdomCalibrationViewController.GetQcScore(qcScoreHandler);           
            int retrycount = 0;
            while (qcScore == null && retrycount != 3)
            {
                retrycount++;
                Thread.Sleep(300);
                if (qcScore == null)
                    fdomCalibrationViewController.GetQcScore(qcScoreHandler);
            }
                // Averaging is restored once the QC wait ends, whether or not a score arrived.
                StopAveragingMode();

            fdomCalibrationViewController.LastCalibTime(lastCalibTimeHandler);

            
                // If no score arrived, concatenating the null qcScore gives empty text between the
                // quotes.
                UIMessageController.DisplayCustomAlert("Calibration Complete with QC Score '" + qcScore + "'");

            IsAddCalibPoint = false;
            IsCompleteCalibPoint = false;
            IsApplyCalibPoint = false;

            IsProgressVisible = false;
            // Every action button is hidden, and only the record view is offered.
            IsViewReocrd = true;
            });
        }

        /// <summary>
        /// Restarts the current point with its defaults and a new polling thread; for point 2, the
        /// default is worked out again from usedBucket.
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
            else if (activeCalibPoint == CalibPoint.Two)
            {
                StartCalibPoint2();
            }
        }

        private void StartWiper()
        {
            // Uses the turbidity controller singleton, not the FDOM controller held by this view
            // model.
            TurbidityCalibrationController.Instance.StartWiper();
        }

        /// <summary>
        /// Sends DisableAveragingMode right away and then about every 25 s (50 waits of 500 ms).
        /// The flag is checked every 500 ms, so the loop ends within about half a second of a stop.
        /// </summary>
        private void StartAveraingMode()
        {
            isAveragingMode = true;
            Task.Run(() =>
            {
            while (isAveragingMode)
            {
                fdomCalibrationViewController.DisableAveragingMode();
                for (int i = 0; i < 50; i++)
                {
                    if (!isAveragingMode)
                        break;
                    Thread.Sleep(500);
                }
            }
            });
        }

        private void StopAveragingMode()
        {
            // The flag is cleared before averaging is re-enabled, so the keep-alive loop stops
            // sending further disable requests once it sees the flag.
            isAveragingMode = false;
            fdomCalibrationViewController.EnableAveragingMode();
        }
    }
}
