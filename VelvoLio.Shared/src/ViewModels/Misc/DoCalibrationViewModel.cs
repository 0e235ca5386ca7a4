/*
 * Runs a two-point calibration screen for one sensor, talking to the instrument through a
 * CalibController and a CommonController. The constructor picks labels and a measurement code from
 * the calibration parameter, then starts a worker task. That task fetches the supported point
 * count and the standards ranges, starts a new calibration, begins polling for point 1 and keeps
 * averaging mode disabled. The polling thread and the controller callbacks write readings into
 * either the point 1 or the point 2 properties, chosen by activeCalibPoint. Apply checks the
 * standard, sends the inputs and waits for coefficient lists; Add moves on to point 2; Complete
 * stops the background loops and reads a QC score. Two shared flags, applyCalibPointClicked and
 * isCalibraionActive, stop the background loops, and usedBucket carries point 1's bucket into the
 * checks for point 2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelvoLio.Common;
using VelvoLio.Controller.Functionality;
using VelvoLio.Models;
using VelvoLio.Models.ResponseModels;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Controllers;
using Xamarin.Forms;
using QCScore = VelvoLio.Models.Domain.Enums.QCValue;

namespace VelvoLio.Shared.ViewModels.Misc
{
  /// <summary>
  /// Each instance holds the state of one calibration session for one sensor. Background tasks and
  /// a dedicated polling thread read and write its fields directly, while the UI sees them through
  /// the notifying properties below.
  /// </summary>
  public class DoCalibrationViewModel : VMBase
    {
        /// <summary>
        /// Raised only by Close, after the stop flags are set. The null-conditional call means a
        /// view with no subscriber is not an error.
        /// </summary>
        public event Action CloseView;
        /// <summary>
        /// Headline of the warning that ApplyCalibPoint1 and ApplyCalibPoint2 build when a
        /// temperature coefficient falls outside its range.
        /// </summary>
        private const string CoEffiecientRangeMessage = "Calibration Exceeds Expected Limits";
        private const string Stable = "Stable";
        /// <summary>
        /// The exact spelling matters. ApplyCalibPoint compares DataStability1 and DataStability2
        /// with this value using ==, while StabilityStatus lowercases both sides to pick the
        /// colour.
        /// </summary>
        private const string UnStable = "Unstable";
        /// <summary>
        /// Body of the confirmation prompt shown when the active point's stability reads
        /// "Unstable".
        /// </summary>
        private const string UnstableMessage = "Sensor is unstable";

        bool isProgressVisible;
        /// <summary>
        /// Supplies the port and serial number shown on screen, and the address passed to
        /// CalibController.
        /// </summary>
        AddressDataParamListModel sensor;
        Color stabilityColor1;
        Color stabilityColor2;
        string preCalibValueText;
        string postCalibValueText;

        /// <summary>
        /// The strings come from DoCalibPointType.ToString(), and the selected values are later
        /// compared against the same ToString() output. Renaming an enum member therefore changes
        /// both sides together.
        /// </summary>
        List<string> calibPointTypes;
        /// <summary>
        /// Stays null until the user picks a type or StartCalibPoint1 defaults it to AirSat.
        /// ApplyCalibPoint1 rejects an empty value outside Salinity mode.
        /// </summary>
        string selectedCalibPointType1;
        string selectedCalibPointType2;

        /// <summary>
        /// Fixed for the life of the instance. It decides the labels, the measurement code, whether
        /// the standard is typed or picked from the list, and whether polling reads salinity or the
        /// barometer.
        /// </summary>
        private DOCalibParam activeCalibParam;

        /// <summary>
        /// These two flags are always set as a pair to opposite values. The list is shown for
        /// Barometer and Air Saturation, and the text entry is shown for Salinity.
        /// </summary>
        bool isListVisibile;
        bool isInputTextVisible;
        /// <summary>
        /// Free text that is parsed with float.TryParse only in Salinity mode. Outside that mode
        /// the standard comes from the selected type instead.
        /// </summary>
        string standardValue1;
        string standardValue2;
        /// <summary>
        /// Filled by the salinity or barometer callback during polling, then parsed back and sent
        /// as the third input value when the point is applied.
        /// </summary>
        string commonParam1;
        string commonParam2;
        string standardValueText;
        string commonParamText;

        /// <summary>
        /// Created in the constructor only after deviceMeasurement is known. Every instrument call
        /// in the calibration flow goes through this instance.
        /// </summary>
        private CalibController calibController = null;
        private Controllers.Functionality.CommonController commonController = null;

        /// <summary>
        /// Stays 0 unless InitializeColumnHeaders recognises the parameter.
        /// </summary>
        private ushort deviceMeasurement;
        private int portNumber;
        /// <summary>
        /// Holds point 1's bucket after it is applied. ApplyCalibPoint then passes it to
        /// IsValidStandard for point 2.
        /// </summary>
        private int usedBucket;
        private string serialNumber;
        /// <summary>
        /// Must equal the number of standards ranges, or CheckStandardValueInRange rejects every
        /// value.
        /// </summary>
        private int supportedCalibPoints;
        private int currentCalibPoint;
        private string calibPoint1;
        private string dataStability1;
        /// <summary>
        /// Selects which point the shared callbacks write to, and which point Apply and Redo act
        /// on. StartCalibPoint1, StartCalibPoint2 and AddCalibPoint set it.
        /// </summary>
        private CalibPoint activeCalibPoint;

        /// <summary>
        /// Pre-calibration readings come from GetTemperaryListDataPre while polling runs.
        /// Post-calibration readings come from GetTemperaryListData after the inputs are sent.
        /// </summary>
        private string preCalibraionValue1;

        private string preCalibraionValue2;

        private string postCalibrationValue2;

        private string postCalibrationValue1;

        /// <summary>
        /// Filled by GetTemperatureData with three decimals, and parsed back as the second input
        /// value on apply.
        /// </summary>
        private string temperature1;
        private string temperature2;
        /// <summary>
        /// Stop flag for RunTillApplyCalibPointClicked. Apply, the stability prompt's OK, Complete
        /// and Close set it, and starting a point clears it.
        /// </summary>
        private bool applyCalibPointClicked;

        /// <summary>
        /// These three flags drive which of the Apply, Add and Complete buttons is offered. Every
        /// step sets all of them together, so only one step is open at a time.
        /// </summary>
        private bool isAddCalibPoint;
        private bool isApplyCalibPoint;
        private bool isCompleteCalibPoint;
        private bool isViewReocrd;
        private string dataStability2;
        private string calibPoint2;
        /// <summary>
        /// Null until GetStandardsRange stores a response. GetBucketNumber,
        /// CheckStandardValueInRange and the out-of-range message all read it.
        /// </summary>
        private List<SensorRange> standardValuesRange;
        /// <summary>
        /// A flat list of low/high pairs. It is cleared before each apply, and CoefficientsRange
        /// later replaces the reference with the controller's list.
        /// </summary>
        private List<float> coEfficientsRange;
        /// <summary>
        /// Replaced by GetTempCoefficientsData once a non-empty list arrives. The apply methods
        /// wait on its count.
        /// </summary>
        private List<float> tempCoEfficients;
        /// <summary>
        /// Holds a colour name produced by GetQCScoreColor, not the raw score. CompleteCalibration
        /// resets it to null before asking for a fresh score.
        /// </summary>
        private string qcScore;
        private bool isWipingMessageVisible;
        /// <summary>
        /// Drives whether the wiper button is enabled. It starts out true.
        /// </summary>
        private bool isWiping;

        /// <summary>
        /// Set from the bucket of point 1 when it is applied, and true from the constructor until
        /// then.
        /// </summary>
        private bool canAdd;
        private bool canComplete;

        /// <summary>
        /// Declared volatile because the averaging task reads it in a loop on another thread while
        /// other threads change it.
        /// </summary>
        volatile private bool isCalibraionActive;

        /// <summary>
        /// Checked by StartCalibrationAsync between its steps. A Close that arrives during setup
        /// therefore stops the rest of the setup.
        /// </summary>
        volatile private bool isViewClosed;

        #region Commands

        /// <summary>
        /// Bound to Close, which stops the background loops and raises CloseView.
        /// </summary>
        public System.Windows.Input.ICommand CalcelCommand { get; set; }

        /// <summary>
        /// Runs ApplyCalibPoint, which does its validation and instrument calls on a pool task.
        /// </summary>
        public System.Windows.Input.ICommand ApplyCommand { get; set; }

        /// <summary>
        /// Moves from point 1 to point 2. When point 2 is already active it only changes the
        /// buttons.
        /// </summary>
        public System.Windows.Input.ICommand AddCommand { get; set; }

        /// <summary>
        /// Restarts polling for the active point.
        /// </summary>
        public System.Windows.Input.ICommand RedoCommand { get; set; }

        /// <summary>
        /// Writes the calibration time, reads the QC score and turns averaging mode back on.
        /// </summary>
        public System.Windows.Input.ICommand CompleteCommand { get; set; }

        /// <summary>
        /// Starts the wiper through TurbidityCalibrationController and disables the button for a
        /// fixed wait.
        /// </summary>
        public System.Windows.Input.ICommand StartWiperCommand { get; set; }
        #endregion

        /// <summary>
        /// Each field wraps one callback and is passed to a controller request method. Every
        /// callback casts its EventArgs to GenericDataModel and reads Response.
        /// </summary>
        EventHandler supportedCalibPointsHandler;
        EventHandler stabilityHandler;
        EventHandler tempListDataHandler;
        /// <summary>
        /// The Pre handler writes the PreCalibraionValue properties while polling runs. The other
        /// handler writes the PostCalibrationValue properties after the inputs are sent.
        /// </summary>
        EventHandler tempListDataHandlerPre;
        EventHandler salinityHandler;
        EventHandler barameterHandler;
        EventHandler temperatureHandler;
        EventHandler standardsRangeHandler;
        EventHandler coefficientsRangeHandler;
        EventHandler tempCoefficientsHandler;
        EventHandler qcScoreHandler;

        /// <summary>
        /// The order of the steps matters. Handlers must be registered before setup sends any
        /// request. Column headers must be set before CalibController is built. The setup task must
        /// start last, after all fields are ready.
        /// </summary>
        public DoCalibrationViewModel(DOCalibParam calibParam,
            AddressDataParamListModel sensor)
        {
            // -1 means no bucket is used yet. Real buckets are 0 or 1, so IsValidStandard cannot
            // match it.
            usedBucket = -1;

            // The lists start empty rather than null. ClearCoeffientsValues and
            // CheckCoEfficientsValidity can then call Clear, Any and Count on them before any
            // response has arrived.
            coEfficientsRange = new List<float>();
            tempCoEfficients = new List<float>();

            this.activeCalibParam = calibParam;

            this.sensor = sensor;

            // Port and serial number are copied once for display and are not refreshed afterwards.
            this.PortNumber = this.sensor.Port;

            this.SerialNumber = this.sensor.SerialNumber;

            // -1 marks the supported point count as not yet received. StartCalibrationAsync
            // retries while it stays -1.
            this.supportedCalibPoints = -1;

            // A null value here is what keeps the standards-range retry loop in
            // StartCalibrationAsync running.
            this.standardValuesRange = null;

            // True means the wiper can be started. StartWiper sets it to false for the 30 seconds
            // it waits.
            IsWiping = true;

            // Both actions are allowed until point 1 is applied. ApplyCalibPoint1 then narrows
            // them down by bucket.
            CanAdd = true;
            CanComplete = true;

            // Only two choices are offered. Zero stands for a standard of 0 and AirSat for a
            // standard of 100 in the apply methods.
            this.CalibPointTypes = new List<string>()
      {
        DoCalibPointType.Zero.ToString() ,
        DoCalibPointType.AirSat.ToString() ,
      };

            // Each Command is built without a CanExecute delegate. Availability is shown through
            // the CanAdd, CanComplete and IsXxxCalibPoint properties instead.
            this.RegisterCommands();
            // Must run before StartCalibrationAsync. Otherwise the handler fields would still be
            // null when they are passed to the controller.
            this.RegisterEvents();

            this.InitializeColumnHeaders(calibParam);

            // Used for polling temperature, salinity and barometer, and for switching averaging
            // mode on and off.
            commonController = new Controllers.Functionality.CommonController();

            // deviceMeasurement has to be set by InitializeColumnHeaders first, because the
            // controller is built with its value.
            calibController = new CalibController(deviceMeasurement, this.sensor.Address);

            // The setup task clears this at its end, but only when the view is still open.
            this.IsProgressVisible = true;

            // Returns at once because the work runs on a pool task. The constructor does not wait
            // for setup to finish.
            this.StartCalibrationAsync();
      }

      /// <summary>
      /// Each command calls its method directly on the thread that executes the command. The
      /// long-running ones move onto a pool task themselves.
      /// </summary>
      void RegisterCommands()
        {
            this.AddCommand = new Command(this.AddCalibPoint);
            this.RedoCommand = new Command(this.RedoCalibPoint);
            this.ApplyCommand = new Command(this.ApplyCalibPoint);
            this.CompleteCommand = new Command(this.CompleteCalibration);
            this.CalcelCommand = new Command(this.Close);
            this.StartWiperCommand = new Command(this.StartWiper);
        }

        /// <summary>
        /// Using += on a null delegate field yields a single-method delegate. Each handler field
        /// therefore ends up wrapping exactly one callback.
        /// </summary>
        void RegisterEvents()
        {
            this.supportedCalibPointsHandler += this.SupportedCalibrationPoints;
            this.stabilityHandler += this.StabilityStatus;

            this.tempListDataHandler += this.GetTemperaryListData;
            this.tempListDataHandlerPre += this.GetTemperaryListDataPre;

            this.barameterHandler += this.GetBarometerData;
            this.salinityHandler += this.GetSalinitytData;
            this.temperatureHandler += this.GetTemperatureData;
            this.standardsRangeHandler += this.GetStandardsRange;
            this.coefficientsRangeHandler += this.CoefficientsRange;
            this.tempCoefficientsHandler += this.GetTempCoefficientsData;

            this.qcScoreHandler += this.QcScoreData;
        }

        /// <summary>
        /// Sets the column labels, which input is shown, and the measurement code sent to the
        /// controller for each calibration parameter. Any other parameter leaves deviceMeasurement
        /// at 0.
        /// </summary>
        void InitializeColumnHeaders(DOCalibParam calibParam)
        {
            // Barometer Pressure uses the list picker and a barometer reading for the third input.
            if (calibParam == DOCalibParam.BarometerPressure)
            {
                this.PreCalibValueText = "Pre Calib Value (% Local)";
                this.PostCalibValueText = "Post Calib Value (% Local)";

                this.IsListVisibile = true;
                this.IsInputTextVisible = false;

                this.CommonParamText = "Barometer (mmHg)";
                this.StandardValueText = "Standard Value";

                // D.O. Barometer Set: 79
                deviceMeasurement = new byte[] { 0x00, 0x4F }.ToUShortFromBigEndian();

                return;
            }

            // Salinity is the only parameter that takes a typed standard value. Polling reads
            // salinity instead of the barometer for this parameter.
            if (calibParam == DOCalibParam.Salinity)
            {
                this.PreCalibValueText = "Pre Calib Value (mg/L)";
                this.PostCalibValueText = "Post Calib Value (mg/L)";

                this.IsListVisibile = false;
                this.IsInputTextVisible = true;

                this.CommonParamText = "Sal (psu)";
                this.StandardValueText = "Standard Value (mg/L)";

                deviceMeasurement = new byte[] { 0x00, 0x0A }.ToUShortFromBigEndian();
                return;
            }

            // Air Saturation shares the Barometer labels and list picker and differs only in units
            // and measurement code.
            if (calibParam == DOCalibParam.AirSaturation)
            {
                this.PreCalibValueText = "Pre Calib Value (% Sat)";
                this.PostCalibValueText = "Post Calib Value (% Sat)";

                this.IsListVisibile = true;
                this.IsInputTextVisible = false;

                this.CommonParamText = "Barometer (mmHg)";
                this.StandardValueText = "Standard Value";

                // D.O. AirSat Value Selected: 9
                deviceMeasurement = new byte[] { 0x00, 0x09 }.ToUShortFromBigEndian();
                return;
            }
        }

        /// <summary>
        /// Runs setup on a worker thread. Supported points and standards ranges are each requested
        /// up to four times, with 800 ms between retries. After that the calibration starts even if
        /// neither value came back, leaving supportedCalibPoints at -1 or the ranges null.
        /// </summary>
        private void StartCalibrationAsync()
        {
            // Work runs on a pool thread so that the retry sleeps never block the caller that
            // built the view model.
            Task.Run(() =>
             {
                 // The request before the loop counts as the first attempt. When no response ever
                 // arrives, the loop adds three more requests with 800 ms each, so the first loop
                 // waits 2.4 s and both loops together wait 4.8 s before SetNewCalibration.
                 calibController.GetSupportedCalibPoints(supportedCalibPointsHandler);
                 int retrycount = 0;
                 // The loop reads the field that SupportedCalibrationPoints writes. Whenever the
                 // callback has run, the next check ends the loop.
                 while (supportedCalibPoints == -1 && retrycount != 3)
                 {
                     retrycount++;
                     calibController.GetSupportedCalibPoints(supportedCalibPointsHandler);
                     Thread.Sleep(800);
                 }

                 retrycount = 0;

                 // The same pattern applies here. GetStandardsRange stores any non-null response,
                 // so even an empty list ends the retries.
                 calibController.GetStandardsRange(this.standardsRangeHandler);
                 while (standardValuesRange == null && retrycount != 3)
                 {
                     retrycount++;
                     calibController.GetStandardsRange(this.standardsRangeHandler);
                     Thread.Sleep(800);
                 }

                 // The new calibration is set up before point 1 starts polling and before
                 // averaging mode starts being disabled.
                 if (isViewClosed)
                 {
                     return;
                 }

                 // The new calibration is opened on the instrument before point 1's polling thread
                 // is started.
                 calibController.SetNewCalibration();
                 this.StartCalibPoint1();
                 // Must be set before the averaging task starts, since that task's loop exits at
                 // once while the flag is false.
                 isCalibraionActive = true;

                 // A Close that lands during StartCalibPoint1 can be undone by that method
                 // clearing applyCalibPointClicked and by the line above setting the active flag.
                 // Setting both flags again here stops the new polling thread.
                 if (isViewClosed)
                 {
                     applyCalibPointClicked = true;
                     isCalibraionActive = false;
                     return;
                 }

                 // Progress is hidden only after the averaging task is started. On the closed-view
                 // paths the indicator is left as it was.
                 this.StartThreadForAveragingMode();
                 IsProgressVisible = false;
             });
        }

        /// <summary>
        /// Background code writes the field directly, so those changes raise no notification. Only
        /// writes through this setter notify.
        /// </summary>
        public bool IsCalibraionActive
        {
            get
            {
                return isCalibraionActive;
            }
            set
            {
                isCalibraionActive = value;
                OnPropertyChanged(nameof(IsCalibraionActive));
            }
        }

        /// <summary>
        /// Most code in this class writes the field instead of this property, so those writes do
        /// not notify.
        /// </summary>
        public bool ApplyCalibPointClicked
        {
            get
            {
                return applyCalibPointClicked;
            }
            set
            {
                applyCalibPointClicked = value;
                OnPropertyChanged(nameof(ApplyCalibPointClicked));
            }
        }

        /// <summary>
        /// ApplyCalibPoint1 sets this to true only when point 1 fell in bucket 1.
        /// </summary>
        public bool CanComplete
        {
            get { return canComplete; }
            set
            {
                canComplete = value;
                OnPropertyChanged(nameof(CanComplete));
            }
        }

        /// <summary>
        /// ApplyCalibPoint1 sets this to false when point 1 fell in bucket 1, because that point
        /// alone allows completion.
        /// </summary>
        public bool CanAdd
        {
            get { return canAdd; }
            set
            {
                canAdd = value;
                OnPropertyChanged(nameof(CanAdd));
            }
        }

        /// <summary>
        /// StartWiper sets this to false and CheckWipingStatus sets it back to true 30 s later.
        /// </summary>
        public bool IsWiping
        {
            get { return isWiping; }
            set
            {
                isWiping = value;
                OnPropertyChanged(nameof(IsWiping));
            }
        }

        /// <summary>
        /// Shown for the same 30 s window during which the wiper button is disabled.
        /// </summary>
        public bool IsWipingMessageVisible
        {
            get { return isWipingMessageVisible; }
            set
            {
                isWipingMessageVisible = value;
                OnPropertyChanged(nameof(IsWipingMessageVisible));
            }
        }

        /// <summary>
        /// StabilityStatus sets this to red or green, only while point 2 is active.
        /// </summary>
        public Color StabilityColor2
        {
            get
            {
                return this.stabilityColor2;
            }
            set
            {
                this.stabilityColor2 = value;
                OnPropertyChanged(nameof(StabilityColor2));
            }
        }

        /// <summary>
        /// Holds the raw status text from the instrument, stored without changing its case.
        /// </summary>
        public string DataStability2
        {
            get
            {
                return this.dataStability2;
            }
            set
            {
                this.dataStability2 = value;
                OnPropertyChanged(nameof(DataStability2));
            }
        }

        /// <summary>
        /// Set to "2" when point 2 starts.
        /// </summary>
        public string CalibPoint2
        {
            get
            {
                return this.calibPoint2;
            }
            set
            {
                this.calibPoint2 = value;
                OnPropertyChanged(nameof(CalibPoint2));
            }
        }

        /// <summary>
        /// Set to true only at the end of CompleteCalibration, and cleared when point 1 starts
        /// again.
        /// </summary>
        public bool IsViewReocrd
        {
            get
            {
                return this.isViewReocrd;
            }
            set
            {
                this.isViewReocrd = value;
                OnPropertyChanged(nameof(IsViewReocrd));
            }
        }

        /// <summary>
        /// Set to true only after point 2 is applied, and cleared by Redo and by StartCalibPoint1.
        /// </summary>
        public bool IsCompleteCalibPoint
        {
            get
            {
                return this.isCompleteCalibPoint;
            }
            set
            {
                this.isCompleteCalibPoint = value;
                OnPropertyChanged(nameof(IsCompleteCalibPoint));
            }
        }

        /// <summary>
        /// True while a point is being polled and waiting for Apply.
        /// </summary>
        public bool IsApplyCalibPoint
        {
            get
            {
                return this.isApplyCalibPoint;
            }
            set
            {
                this.isApplyCalibPoint = value;
                OnPropertyChanged(nameof(IsApplyCalibPoint));
            }
        }

        /// <summary>
        /// Set to true after point 1 is applied and cleared when a point starts or is redone.
        /// </summary>
        public bool IsAddCalibPoint
        {
            get
            {
                return this.isAddCalibPoint;
            }
            set
            {
                this.isAddCalibPoint = value;
                OnPropertyChanged(nameof(IsAddCalibPoint));
            }
        }

        /// <summary>
        /// Formatted with ToString and later parsed with float.TryParse. Both use the current
        /// culture, so the round trip matches.
        /// </summary>
        public string Temperature2
        {
            get
            {
                return this.temperature2;
            }
            set
            {
                this.temperature2 = value;
                OnPropertyChanged(nameof(Temperature2));
            }
        }

        public string Temperature1
        {
            get
            {
                return this.temperature1;
            }
            set
            {
                this.temperature1 = value;
                OnPropertyChanged(nameof(Temperature1));
            }
        }

        /// <summary>
        /// Holds salinity with two decimals in Salinity mode, and the barometer reading with one
        /// decimal otherwise.
        /// </summary>
        public string CommonParam2
        {
            get
            {
                return commonParam2;
            }
            set
            {
                commonParam2 = value;
                OnPropertyChanged(nameof(CommonParam2));
            }
        }

        public string CommonParam1
        {
            get
            {
                return commonParam1;
            }
            set
            {
                commonParam1 = value;
                OnPropertyChanged(nameof(CommonParam1));
            }
        }

        public Color StabilityColor1
        {
            get
            {
                return this.stabilityColor1;
            }
            set
            {
                this.stabilityColor1 = value;
                OnPropertyChanged(nameof(StabilityColor1));
            }
        }

        public string DataStability1
        {
            get
            {
                return this.dataStability1;
            }
            set
            {
                this.dataStability1 = value;
                OnPropertyChanged(nameof(DataStability1));
            }
        }

        public string CalibPoint1
        {
            get
            {
                return this.calibPoint1;
            }
            set
            {
                this.calibPoint1 = value;
                OnPropertyChanged(nameof(CalibPoint1));
            }
        }

        /// <summary>
        /// StartCalibPoint1 sets this to 1.
        /// </summary>
        public int CurrentCalibPoint
        {
            get
            {
                return this.currentCalibPoint;
            }
            set
            {
                this.currentCalibPoint = value;
                OnPropertyChanged(nameof(CurrentCalibPoint));
            }
        }

        /// <summary>
        /// CheckStandardValueInRange compares this with the number of standards ranges.
        /// </summary>
        public int SupportedCalibPoints
        {
            get
            {
                return this.supportedCalibPoints;
            }
            set
            {
                this.supportedCalibPoints = value;
                OnPropertyChanged(nameof(SupportedCalibPoints));
            }
        }

        /// <summary>
        /// The label text set in InitializeColumnHeaders.
        /// </summary>
        public string StandardValueText
        {
            get
            {
                return this.standardValueText;
            }
            set
            {
                this.standardValueText = value;
                OnPropertyChanged(nameof(StandardValueText));
            }
        }

        public string CommonParamText
        {
            get
            {
                return this.commonParamText;
            }
            set
            {
                this.commonParamText = value;
                OnPropertyChanged(nameof(CommonParamText));
            }
        }

        /// <summary>
        /// Chooses the type picker over the text entry. It is true for Barometer Pressure and Air
        /// Saturation.
        /// </summary>
        public bool IsListVisibile
        {
            get
            {
                return this.isListVisibile;
            }
            set
            {
                this.isListVisibile = value;
                OnPropertyChanged(nameof(IsListVisibile));
            }
        }

        public bool IsInputTextVisible
        {
            get
            {
                return this.isInputTextVisible;
            }
            set
            {
                this.isInputTextVisible = value;
                OnPropertyChanged(nameof(IsInputTextVisible));
            }
        }

        /// <summary>
        /// Compared as a string with DoCalibPointType names in both apply paths and in
        /// StartCalibPoint2.
        /// </summary>
        public string SelectedCalibPointType1
        {
            get
            {
                return this.selectedCalibPointType1;
            }
            set
            {
                this.selectedCalibPointType1 = value;
                OnPropertyChanged(nameof(SelectedCalibPointType1));
            }
        }

        public string SelectedCalibPointType2
        {
            get
            {
                return this.selectedCalibPointType2;
            }
            set
            {
                this.selectedCalibPointType2 = value;
                OnPropertyChanged(nameof(SelectedCalibPointType2));
            }
        }

        /// <summary>
        /// Every failing validation path clears this before it returns. On the unstable prompt path
        /// the indicator stays up until StabilityCheckHandler runs.
        /// </summary>
        public bool IsProgressVisible
        {
            get
            {
                return this.isProgressVisible;
            }
            set
            {
                this.isProgressVisible = value;
                OnPropertyChanged(nameof(IsProgressVisible));
            }
        }

        /// <summary>
        /// The two type names that the picker offers, set once in the constructor.
        /// </summary>
        public List<string> CalibPointTypes
        {
            get
            {
                return this.calibPointTypes;
            }
            set
            {
                this.calibPointTypes = value;
                OnPropertyChanged(nameof(CalibPointTypes));
            }
        }

        public string PreCalibValueText
        {
            get
            {
                return preCalibValueText;
            }
            set
            {
                preCalibValueText = value;
                OnPropertyChanged(nameof(PreCalibValueText));
            }
        }

        public string PostCalibValueText
        {
            get
            {
                return postCalibValueText;
            }
            set
            {
                postCalibValueText = value;
                OnPropertyChanged(nameof(PostCalibValueText));
            }
        }

        /// <summary>
        /// StartCalibPoint1 sets this only when it is still empty, so a Redo keeps whatever the
        /// user typed.
        /// </summary>
        public string StandardValue1
        {
            get
            {
                return this.standardValue1;
            }
            set
            {
                this.standardValue1 = value;
                OnPropertyChanged(nameof(StandardValue1));
            }
        }

        /// <summary>
        /// StartCalibPoint2 overwrites this with a suggested value in Salinity mode.
        /// </summary>
        public string StandardValue2
        {
            get
            {
                return this.standardValue2;
            }

            set
            {
                this.standardValue2 = value;
                OnPropertyChanged(nameof(StandardValue2));
            }
        }

        /// <summary>
        /// Copied from the sensor in the constructor, for display only.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return this.serialNumber;
            }

            set
            {
                this.serialNumber = value;
                OnPropertyChanged(nameof(SerialNumber));
            }
        }

        /// <summary>
        /// Copied from the sensor's Port in the constructor.
        /// </summary>
        public int PortNumber
        {
            get
            {
                return this.portNumber;
            }
            set
            {
                this.portNumber = value;
                OnPropertyChanged(nameof(PortNumber));
            }
        }

        /// <summary>
        /// Updated on every poll round while point 1 is active.
        /// </summary>
        public string PreCalibraionValue1
        {
            get
            {
                return this.preCalibraionValue1;
            }
            set
            {
                this.preCalibraionValue1 = value;
                OnPropertyChanged(nameof(PreCalibraionValue1));
            }
        }

        /// <summary>
        /// Updated on every poll round while point 2 is active.
        /// </summary>
        public string PreCalibraionValue2
        {
            get
            {
                return this.preCalibraionValue2;
            }
            set
            {
                this.preCalibraionValue2 = value;
                OnPropertyChanged(nameof(PreCalibraionValue2));
            }
        }

        /// <summary>
        /// Shows "Pending..." from StartCalibPoint2 until GetTemperaryListData writes the first
        /// value after apply.
        /// </summary>
        public string PostCalibrationValue2
        {
            get
            {
                return this.postCalibrationValue2;
            }
            set
            {
                this.postCalibrationValue2 = value;
                OnPropertyChanged(nameof(PostCalibrationValue2));
            }
        }

        /// <summary>
        /// Shows "Pending..." from StartCalibPoint1 until the post-calibration reading arrives.
        /// </summary>
        public string PostCalibrationValue1
        {
            get
            {
                return postCalibrationValue1;
            }
            set
            {
                postCalibrationValue1 = value;
                OnPropertyChanged(nameof(PostCalibrationValue1));
            }
        }

        #region Methods

        /// <summary>
        /// Setting both flags stops the polling thread and the averaging loop before the view
        /// closes.
        /// </summary>
        private void Close()
        {
            // isViewClosed is set first so that a setup task still running sees it at its next
            // check.
            isViewClosed = true;
            applyCalibPointClicked = true;
            isCalibraionActive = false;
            // Raised last, after every loop has been told to stop.
            this.CloseView?.Invoke();
        }

        /// <summary>
        /// Only point 1 moves on to point 2. When point 2 is already active, only the buttons
        /// change.
        /// </summary>
        void AddCalibPoint()
        {
            // The buttons switch back to Apply before the point changes, so the next step offered
            // is applying point 2.
            this.IsApplyCalibPoint = true;
            this.IsAddCalibPoint = false;

            // When point 2 is already active, no new polling thread is started, so pressing Add
            // again does not add a second poller.
            if (CalibPoint.One == activeCalibPoint)
            {
                activeCalibPoint = CalibPoint.Two;
                this.StartCalibPoint2();
            }
        }

        /// <summary>
        /// Restarts polling for the current point without changing the entered standard.
        /// </summary>
        private void RedoCalibPoint()
        {
            // All three step flags are reset, which hides Complete again after a point 2 redo.
            this.IsApplyCalibPoint = true;
            this.IsAddCalibPoint = false;
            this.IsCompleteCalibPoint = false;

            if (CalibPoint.One == activeCalibPoint)
            {
                this.StartCalibPoint1();
            }
            else if (CalibPoint.Two == activeCalibPoint)
            {
                this.StartCalibPoint2();
            }
        }

        /// <summary>
        /// Checks run in a fixed order: parse or pick the standard, range check, then for point 2
        /// the bucket and order checks, and finally stability. The first failing check clears
        /// progress, shows its alert and stops.
        /// </summary>
        private void ApplyCalibPoint()
        {
            // Progress is shown before the task starts, so it appears at once on the calling
            // thread.
            this.IsProgressVisible = true;

            Task.Run(() =>
             {
                 if (CalibPoint.One == activeCalibPoint)
                 {
                     float salinity;
                     // The local is named salinity, but it holds the standard value that is
                     // checked against the ranges.
                     if (activeCalibParam == DOCalibParam.Salinity)
                     {
                         if (!float.TryParse(StandardValue1, out salinity))
                         {
                             IsProgressVisible = false;
                             UIMessageController.DisplayCustomAlert("Please enter valid standard value");
                             return;
                         }
                     }
                     else
                     {
                         // Outside Salinity mode the standard follows the chosen type: Zero gives
                         // 0 and AirSat gives 100.
                         if (SelectedCalibPointType1 == DoCalibPointType.Zero.ToString())
                         {
                             salinity = 0;
                         }
                         else
                         {
                             salinity = 100;
                         }
                     }

                     // Accepts a value inside either range, inclusive. For example, with ranges
                     // 0–1 and 8–10, 0 passes through range 1, 9.09 passes through range 2, and 5
                     // fails.
                     if (!CheckStandardValueInRange(salinity))
                     {
                         IsProgressVisible = false;
                         UIMessageController.DisplayAlert("Warning", GetStandardValueNotInRangeMessage(), "OK");
                         return;
                     }

                     // An unstable reading is not rejected. The user is asked to confirm, and
                     // StabilityCheckHandler applies the point on OK. The progress indicator stays
                     // up until that handler runs.
                     if (DataStability1 == UnStable)
                     {
                         // The alert receives the callback and returns at once. This task then
                         // ends, and StabilityCheckHandler takes over.
                         UIMessageController.DisplayAlert("Warning", UnstableMessage, "OK", "Cancel", this.StabilityCheckHandler);
                         return;
                     }

                     // The polling thread is stopped before the inputs and coefficient requests
                     // are sent to the instrument.
                     applyCalibPointClicked = true;
                     ApplyCalibPoint1();
                 }
                 else if (CalibPoint.Two == activeCalibPoint)
                 {
                     // Point 2 repeats point 1's parse and range checks on StandardValue2 or
                     // SelectedCalibPointType2.
                     float salinity;
                     if (activeCalibParam == DOCalibParam.Salinity)
                     {
                         if (!float.TryParse(StandardValue2, out salinity))
                         {
                             IsProgressVisible = false;
                             UIMessageController.DisplayCustomAlert("Please enter valid standard value");
                             return;
                         }
                     }
                     else
                     {
                         if (SelectedCalibPointType2 == DoCalibPointType.Zero.ToString())
                         {
                             salinity = 0;
                         }
                         else
                         {
                             salinity = 100;
                         }
                     }

                     if (!CheckStandardValueInRange(salinity))
                     {
                         IsProgressVisible = false;
                         UIMessageController.DisplayAlert("Warning", GetStandardValueNotInRangeMessage(), "OK");
                         return;
                     }

                     // Point 2 must land in a different bucket from the one point 1 used.
                     if (!IsValidStandard(salinity, usedBucket))
                     {
                         IsProgressVisible = false;
                         string message = "The standard value is not unique";
                         UIMessageController.DisplayAlert("Warning", message, "OK");
                         return;
                     }

                     // Point 1 must have been the bucket-0 standard. For Salinity that means it is
                     // not in bucket 1; otherwise it must be Zero and not AirSat. Any other order
                     // is rejected.
                     if (activeCalibParam == DOCalibParam.Salinity)
                     {
                         // salinity is overwritten here with point 1's standard, so it is only
                         // used for the order check from this point on.
                         float.TryParse(StandardValue1, out salinity);
                         // In a Salinity example where range 2 holds 9.09, a point 1 of 9.09 gives
                         // bucket 1 and is rejected here, while a point 1 of 0.0 gives bucket 0
                         // and passes.
                         if (GetBucketNumber(salinity) == 1)
                         {
                             UIMessageController.DisplayCustomAlert("unsupported calibration order");
                             IsProgressVisible = false;
                             return;
                         }
                     }
                     else
                     {
                         if (SelectedCalibPointType1 == DoCalibPointType.AirSat.ToString())
                         {
                             UIMessageController.DisplayCustomAlert("unsupported calibration order");
                             IsProgressVisible = false;
                             return;
                         }
                     }

                     // Stability is checked only after every value check has passed, so the prompt
                     // never appears for an input that would be rejected anyway.
                     if (DataStability2 == UnStable)
                     {
                         UIMessageController.DisplayAlert("Warning", UnstableMessage, "OK", "Cancel", this.StabilityCheckHandler);
                         return;
                     }

                     // The flag is set just before applying, for the same reason as for point 1.
                     applyCalibPointClicked = true;
                     ApplyCalibPoint2();
                 }
             });
        }

        /// <summary>
        /// Before point 1 is applied, usedBucket is -1, so every value passes this check. After
        /// that, it fails only for a value whose bucket equals point 1's.
        /// </summary>
        private bool IsValidStandard(float standardValue, int usedBucketNumber)
        {
            var bucketNumber = GetBucketNumber(standardValue);

            if (bucketNumber == usedBucketNumber)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// This method looks up the CalibPoint 1 and CalibPoint 2 entries. When the list is missing
        /// or lacks either entry, the message is shown without ranges.
        /// </summary>
        private string GetStandardValueNotInRangeMessage()
        {
            // Entries are matched by their CalibPoint number, not by position. The
            // null-conditional operator leaves both results null when the list itself is null.
            var sensorCalibrationPoint1 = standardValuesRange?.FirstOrDefault(a => a.CalibPoint == 1);

            var sensorCalibrationPoint2 = standardValuesRange?.FirstOrDefault(a => a.CalibPoint == 2);

            if (sensorCalibrationPoint1 == null || sensorCalibrationPoint2 == null)
            {
                return "Standard value is outside of acceptable range";
            }

            var minMaxFormat = "[{0} - {1}]";

            // For example, with ranges 0–1 and 8–10 the message ends with the lines "[0 - 1]" and
            // "[8 - 10]". The bounds are formatted by string.Format's default ToString.
            var message = "Standard value is outside of acceptable range" + Environment.NewLine
                + "Valid range(s) include:"
                + Environment.NewLine
                + string.Format(minMaxFormat, sensorCalibrationPoint1.Min, sensorCalibrationPoint1.Max)
                + Environment.NewLine
                + string.Format(minMaxFormat, sensorCalibrationPoint2.Min, sensorCalibrationPoint2.Max)
                ;

            return message;
        }

        /// <summary>
        /// A cancel only hides progress. An OK stops the polling thread and then applies the active
        /// point off the UI thread.
        /// </summary>
        private void StabilityCheckHandler(bool result)
        {

            // A cancelled prompt leaves applyCalibPointClicked as it was, so polling goes on and
            // the user can apply again.
            if (!result)
            {
                IsProgressVisible = false;
                return;
            }

            // Stops the polling thread before the apply method talks to the instrument.
            applyCalibPointClicked = true;

            Task.Run(() =>
            {
                if (CalibPoint.One == activeCalibPoint)
                {
                    this.ApplyCalibPoint1();
                }
                else if (CalibPoint.Two == activeCalibPoint)
                {
                    this.ApplyCalibPoint2();
                }
            });
        }

        /// <summary>
        /// The steps run in order: parse the inputs, set the bucket, send the inputs, request the
        /// post value, then wait for both coefficient lists and check them. Every parse happens
        /// before the first controller call, so a bad entry sends nothing to the instrument.
        /// </summary>
        private void ApplyCalibPoint1()
        {
            if (activeCalibParam == DOCalibParam.Salinity)
            {
                float value;
                if (!float.TryParse(this.StandardValue1, out value))
                {
                    UIMessageController.DisplayCustomAlert("Please enter valid standard value");
                    IsProgressVisible = false;
                    return;
                }

                // The bytes and the bucket must come from the standard before value is reused for
                // temperature and then for the common parameter.
                var standarddValueBytes = value.ToBytesBigEndian();

                var bucketNumber = GetBucketNumber(value);

                if (!float.TryParse(this.Temperature1, out value))
                {
                    UIMessageController.DisplayCustomAlert("Please enter valid Temperature value");
                    IsProgressVisible = false;
                    return;
                }
                var temperatureBytes = value.ToBytesBigEndian();

                // In Salinity mode the third input is the salinity reading, which the polling
                // thread filled into CommonParam1.
                if (!float.TryParse(this.CommonParam1, out value))
                {
                    UIMessageController.DisplayCustomAlert("Please enter valid Salinity value");
                    IsProgressVisible = false;
                    return;
                }

                // A point 1 in bucket 1 allows Complete but not Add. Any other bucket allows Add
                // but not Complete, so a second point is required.
                if (bucketNumber == 1)
                {
                    CanAdd = false;
                    CanComplete = true;
                }
                else
                {
                    CanComplete = false;
                    CanAdd = true;
                }

                var commonParamBytes = value.ToBytesBigEndian();

                // The bucket is sent before the inputs, so the inputs go with that bucket.
                calibController.SetBucketNumber(bucketNumber);

                // The payload is the standard's bytes, then the temperature's, then the common
                // parameter's, each made by ToBytesBigEndian and joined in that order.
                var arguments = standarddValueBytes.ToList();
                arguments.AddRange(temperatureBytes);
                arguments.AddRange(commonParamBytes);

                calibController.SetInputs(arguments);

                // activeCalibPoint is still One, so the callback writes PostCalibrationValue1.
                calibController.GetTempListData(this.tempListDataHandler);

                // Both lists are cleared before the first request is sent. That way only a
                // response to this apply can end the waits.
                ClearCoeffientsValues();
                calibController.GetCoefficientsRange(this.coefficientsRangeHandler);
                // These loops have no retry limit. The calling task keeps polling every 500 ms
                // until the handler stores a non-empty list. The lists are cleared just above, so
                // an old result cannot satisfy the wait.
                while (coEfficientsRange == null || coEfficientsRange.Count == 0)
                {
                    calibController.GetCoefficientsRange(this.coefficientsRangeHandler);
                    Thread.Sleep(500);
                }

                calibController.GetTempCoefficients(this.tempCoefficientsHandler);
                while (tempCoEfficients == null || tempCoEfficients.Count == 0)
                {
                    calibController.GetTempCoefficients(this.tempCoefficientsHandler);
                    Thread.Sleep(500);
                }

                // The result only decides whether the warning appears. Either way the method
                // continues to the button changes below.
                if (!CheckCoEfficientsValidity())
                {
                    // An out-of-limit coefficient only warns. The point stays applied and the flow
                    // still moves on to the next step.
                    var message = CoEffiecientRangeMessage + Environment.NewLine;
                    message = message + "Temp Coeff.. values" + Environment.NewLine;
                    message = message + this.tempCoEfficients[0] + Environment.NewLine;
                    message = message + this.tempCoEfficients[1] + Environment.NewLine;
                    message = message + this.tempCoEfficients[2];
                    UIMessageController.DisplayAlert("Warning", message, "Ok");
                }

                // The bucket of point 1 is remembered so that IsValidStandard can reject a point 2
                // that falls in the same range.
                usedBucket = bucketNumber;

                // Once point 1 is applied, only Add is offered. Complete is not offered at this
                // step, whatever CanComplete says.
                this.IsApplyCalibPoint = false;
                this.IsAddCalibPoint = true;
                this.IsCompleteCalibPoint = false;
                this.IsProgressVisible = false;
            }
            else
            {
                // Type mode needs a selected type. StartCalibPoint1 normally supplies AirSat, so
                // this mostly catches a cleared selection.
                if (string.IsNullOrEmpty(SelectedCalibPointType1))
                {
                    UIMessageController.DisplayCustomAlert("Please enter valid standard value");
                    IsProgressVisible = false;
                    return;
                }

                // Any non-empty type other than AirSat, including Zero, gives a standard of 0.
                float value = 0;
                if (SelectedCalibPointType1 == DoCalibPointType.AirSat.ToString())
                {
                    value = 100;
                }

                var standarddValueBytes = value.ToBytesBigEndian();

                // The bucket is looked up from 0 or 100 in the standards ranges, just as in
                // Salinity mode.
                var bucketNumber = GetBucketNumber(value);

                if (!float.TryParse(this.Temperature1, out value))
                {
                    UIMessageController.DisplayCustomAlert("Please enter valid Temperature value");
                    IsProgressVisible = false;
                    return;
                }

                var temperatureBytes = value.ToBytesBigEndian();

                // Outside Salinity mode the third input is the barometer reading.
                if (!float.TryParse(this.CommonParam1, out value))
                {
                    UIMessageController.DisplayCustomAlert("Please enter valid Barometer value");
                    IsProgressVisible = false;
                    return;
                }

                // The bucket decides what is allowed next: bucket 1 lets Complete follow and
                // blocks Add, while bucket 0 requires a second point.
                if (bucketNumber == 1)
                {
                    CanAdd = false;
                    CanComplete = true;
                }
                else
                {
                    CanComplete = false;
                    CanAdd = true;
                }

                var commonParamBytes = value.ToBytesBigEndian();

                // From here on, the sequence is the same as in the Salinity branch above.
                calibController.SetBucketNumber(bucketNumber);

                var arguments = standarddValueBytes.ToList();
                arguments.AddRange(temperatureBytes);
                arguments.AddRange(commonParamBytes);

                calibController.SetInputs(arguments);

                calibController.GetTempListData(this.tempListDataHandler);

                ClearCoeffientsValues();
                calibController.GetCoefficientsRange(this.coefficientsRangeHandler);
                while (coEfficientsRange == null || coEfficientsRange.Count == 0)
                {
                    calibController.GetCoefficientsRange(this.coefficientsRangeHandler);
                    Thread.Sleep(500);
                }

                calibController.GetTempCoefficients(this.tempCoefficientsHandler);
                while (tempCoEfficients == null || tempCoEfficients.Count == 0)
                {
                    calibController.GetTempCoefficients(this.tempCoefficientsHandler);
                    Thread.Sleep(500);
                }

                if (!CheckCoEfficientsValidity())
                {
                    var message = CoEffiecientRangeMessage + Environment.NewLine;
                    message = message + "Temp Coeff.. values" + Environment.NewLine;
                    message = message + this.tempCoEfficients[0] + Environment.NewLine;
                    message = message + this.tempCoEfficients[1] + Environment.NewLine;
                    message = message + this.tempCoEfficients[2];
                    UIMessageController.DisplayAlert("Warning", message, "Ok");
                }

                // Point 1's bucket is remembered here for the uniqueness check on point 2.
                usedBucket = bucketNumber;

                this.IsApplyCalibPoint = false;
                this.IsAddCalibPoint = true;
                this.IsCompleteCalibPoint = false;
                this.IsProgressVisible = false;
            }
        }

        /// <summary>
        /// Sends point 2 to the instrument the same way as point 1. It does not change CanAdd,
        /// CanComplete or usedBucket, and it ends with only Complete offered.
        /// </summary>
        private void ApplyCalibPoint2()
        {
            if (activeCalibParam == DOCalibParam.Salinity)
            {
                float value;
                if (!float.TryParse(this.StandardValue2, out value))
                {
                    UIMessageController.DisplayCustomAlert("Please enter valid standard value");
                    IsProgressVisible = false;
                    return;
                }

                var standarddValueBytes = value.ToBytesBigEndian();

                // The bucket comes from the point 2 standard and is sent to the instrument with
                // the inputs.
                var bucketNumber = GetBucketNumber(value);

                if (!float.TryParse(this.Temperature2, out value))
                {
                    UIMessageController.DisplayCustomAlert("Please enter valid Temperature value");
                    IsProgressVisible = false;
                    return;
                }
                var temperatureBytes = value.ToBytesBigEndian();

                if (!float.TryParse(this.CommonParam2, out value))
                {
                    UIMessageController.DisplayCustomAlert("Please enter valid Salinity value");
                    IsProgressVisible = false;
                    return;
                }
                var commonParamBytes = value.ToBytesBigEndian();

                calibController.SetBucketNumber(bucketNumber);

                var arguments = standarddValueBytes.ToList();
                arguments.AddRange(temperatureBytes);
                arguments.AddRange(commonParamBytes);

                calibController.SetInputs(arguments);

                // activeCalibPoint is Two here, so the callback writes PostCalibrationValue2.
                calibController.GetTempListData(this.tempListDataHandler);

                ClearCoeffientsValues();
                calibController.GetCoefficientsRange(this.coefficientsRangeHandler);
                while (coEfficientsRange == null || coEfficientsRange.Count == 0)
                {
                    calibController.GetCoefficientsRange(this.coefficientsRangeHandler);
                    Thread.Sleep(500);
                }

                calibController.GetTempCoefficients(this.tempCoefficientsHandler);
                while (tempCoEfficients == null || tempCoEfficients.Count == 0)
                {
                    calibController.GetTempCoefficients(this.tempCoefficientsHandler);
                    Thread.Sleep(500);
                }

                // As for point 1, an out-of-limit coefficient only produces a warning.
                if (!CheckCoEfficientsValidity())
                {
                    var message = CoEffiecientRangeMessage + Environment.NewLine;
                    message = message + "Temp Coeff.. values" + Environment.NewLine;
                    message = message + this.tempCoEfficients[0] + Environment.NewLine;
                    message = message + this.tempCoEfficients[1] + Environment.NewLine;
                    message = message + this.tempCoEfficients[2];
                    UIMessageController.DisplayAlert("Warning", message, "Ok");
                }

                // After point 2 only Complete is offered. Add stays hidden because there are only
                // two points.
                this.IsApplyCalibPoint = false;
                this.IsAddCalibPoint = false;
                this.IsCompleteCalibPoint = true;
                this.IsProgressVisible = false;
            }
            else
            {
                if (string.IsNullOrEmpty(SelectedCalibPointType2))
                {
                    UIMessageController.DisplayCustomAlert("Please enter valid standard value");
                    IsProgressVisible = false;
                    return;
                }

                float value = 0;
                if (SelectedCalibPointType2 == DoCalibPointType.AirSat.ToString())
                {
                    value = 100;
                }

                // value is still the standard here, so taking the bucket before the bytes gives
                // the same result as the other order.
                var bucketNumber = GetBucketNumber(value);

                var standarddValueBytes = value.ToBytesBigEndian();

                if (!float.TryParse(this.Temperature2, out value))
                {
                    UIMessageController.DisplayCustomAlert("Please enter valid Temperature value");
                    IsProgressVisible = false;
                    return;
                }
                var temperatureBytes = value.ToBytesBigEndian();

                if (!float.TryParse(this.CommonParam2, out value))
                {
                    UIMessageController.DisplayCustomAlert("Please enter valid Barometer value");
                    IsProgressVisible = false;
                    return;
                }
                var commonParamBytes = value.ToBytesBigEndian();

                // The rest matches the Salinity branch of this method.
                calibController.SetBucketNumber(bucketNumber);

                var arguments = standarddValueBytes.ToList();
                arguments.AddRange(temperatureBytes);
                arguments.AddRange(commonParamBytes);

                calibController.SetInputs(arguments);

                calibController.GetTempListData(this.tempListDataHandler);

                ClearCoeffientsValues();
                calibController.GetCoefficientsRange(this.coefficientsRangeHandler);
                while (coEfficientsRange == null || coEfficientsRange.Count == 0)
                {
                    calibController.GetCoefficientsRange(this.coefficientsRangeHandler);
                    Thread.Sleep(500);
                }

                calibController.GetTempCoefficients(this.tempCoefficientsHandler);
                while (tempCoEfficients == null || tempCoEfficients.Count == 0)
                {
                    calibController.GetTempCoefficients(this.tempCoefficientsHandler);
                    Thread.Sleep(500);
                }

                if (!CheckCoEfficientsValidity())
                {
                    var message = CoEffiecientRangeMessage + Environment.NewLine;
                    message = message + "Temp Coeff.. values" + Environment.NewLine;
                    message = message + this.tempCoEfficients[0] + Environment.NewLine;
                    message = message + this.tempCoEfficients[1] + Environment.NewLine;
                    message = message + this.tempCoEfficients[2];
                    UIMessageController.DisplayAlert("Warning", message, "Ok");
                }

                this.IsApplyCalibPoint = false;
                this.IsAddCalibPoint = false;
                this.IsCompleteCalibPoint = true;
                this.IsProgressVisible = false;
            }
        }

        /// <summary>
        /// Returns true when the temperature coefficient list is empty, because the loop never
        /// runs.
        /// </summary>
        bool CheckCoEfficientsValidity()
        {
            var anyCoeff = this.coEfficientsRange.Any();
            var anyTempCoeff = this.tempCoEfficients.Any();
            var coEffRangeCount = this.coEfficientsRange.Count;
            var tempCoeffCount = this.tempCoEfficients.Count;

            bool retValue = true;
            int coeffRangeindex = 0;

            // coEfficientsRange is read as flat low/high pairs, two entries per temperature
            // coefficient. For example, coefficient i is checked against entries 2i and 2i+1, so
            // three coefficients need six range values. The check stops at the first coefficient
            // out of range.
            for (int i = 0; i < this.tempCoEfficients.Count; i++)
            {
                // For example, with coefficients [0.5, 1.5] and ranges [0, 1, 1, 2], coefficient 0
                // is checked against 0–1 and coefficient 1 against 1–2. Both pass, so the result
                // is true. If the second coefficient were 2.5, the result would be false.
                retValue = this.RangeCheck(
                    this.tempCoEfficients[i],
                    this.coEfficientsRange[coeffRangeindex++],
                    this.coEfficientsRange[coeffRangeindex++]);

                if (!retValue)
                {
                    break;
                }
            }

            return retValue;
        }

        /// <summary>
        /// Both bounds are inclusive, so a value of exactly 1.0 passes for the range 1.0–2.0.
        /// </summary>
        bool RangeCheck(float value, float lowValue, float highValue)
        {
            if (lowValue <= value && value <= highValue)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clears whichever lists the fields hold at that moment in place. The callbacks then store
        /// new list references when their responses arrive.
        /// </summary>
        void ClearCoeffientsValues()
        {
            this.coEfficientsRange.Clear();
            this.tempCoEfficients.Clear();
        }

        /// <summary>
        /// The value is in range only when the range list has exactly one entry per supported
        /// point. The range for CalibPoint 1 and the range for CalibPoint 2 must both exist,
        /// because First throws if either is missing.
        /// </summary>
        bool CheckStandardValueInRange(float value)
        {
            // A missing or empty list makes every standard count as out of range, which leads to
            // the warning in ApplyCalibPoint.
            if (standardValuesRange == null || standardValuesRange.Count == 0)
            {
                return false;
            }

            // For example, SupportedCalibPoints 2 with two ranges continues, but
            // SupportedCalibPoints 2 with three ranges, or -1 when no count arrived, fails.
            if (standardValuesRange.Count != this.SupportedCalibPoints)
            {
                return false;
            }

            var point1 = standardValuesRange.First(a => a.CalibPoint == 1);

            var point2 = standardValuesRange.First(a => a.CalibPoint == 2);

            // The value only needs to fit one range. Which range it fits is decided later by
            // GetBucketNumber.
            if (point1.Min <= value && value <= point1.Max)
            {
                return true;
            }

            if (point2.Min <= value && value <= point2.Max)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The time is written first, then the QC score is read, and only then is averaging mode
        /// re-enabled. The user sees the result in an alert.
        /// </summary>
        private void CompleteCalibration()
        {
            this.IsProgressVisible = true;

            Task.Run(() =>
            {
                // Stops any polling thread that is still running for the last point.
                applyCalibPointClicked = true;
                // Clearing these flags stops the polling thread and the averaging-mode loop before
                // the time and QC score are written. Averaging mode is turned back on below, after
                // that loop has been told to stop.
                isCalibraionActive = false;

                // The one-second pause gives the averaging loop and the polling thread time to see
                // the cleared flags before the instrument is sent commands.
                Thread.Sleep(1000);
                // The calibration time is sent to the instrument in UTC.
                calibController.SetCalibrationTime(DateTime.UtcNow);

                // Without this reset, a score left over from an earlier Complete would end the
                // retry loop at once. With no response, there are four requests and 2.4 s of sleep
                // in total.
                qcScore = null;
                calibController.GetQcScore(qcScoreHandler);
                int retrycount = 0;
                while (qcScore == null && retrycount != 3)
                {
                    retrycount++;
                    calibController.GetQcScore(qcScoreHandler);
                    Thread.Sleep(800);
                }

                // Re-enables averaging mode only after the averaging loop was told to stop at the
                // top of this task.
                commonController.EnableDoAveragingModeForCalibration();

                // qcScore is filled by QcScoreData. If that handler has not run after the retries,
                // the message shows an empty score.
                UIMessageController.DisplayCustomAlert("Calibration Complete with QC Score '" + qcScore + "'");

                // With all step buttons hidden, only the record view stays available after
                // completion.
                this.IsAddCalibPoint = false;
                this.IsCompleteCalibPoint = false;
                this.IsApplyCalibPoint = false;

                this.IsProgressVisible = false;

                this.IsViewReocrd = true;
            });
        }

        /// <summary>
        /// Resets the step buttons for point 1, marks point 1 active and starts a new polling
        /// thread. The setup task calls it, and Redo calls it again.
        /// </summary>
        private void StartCalibPoint1()
        {
            this.IsApplyCalibPoint = true;
            this.IsAddCalibPoint = false;
            this.IsCompleteCalibPoint = false;
            this.IsViewReocrd = false;
            // Clearing the flag before starting the thread keeps the new poll loop from exiting at
            // once. The flag may still be set from an earlier apply or redo.
            this.applyCalibPointClicked = false;
            // Point 1 must be active before polling starts, so that the first callbacks write the
            // point 1 fields.
            this.CurrentCalibPoint = 1;
            this.CalibPoint1 = "1";
            this.activeCalibPoint = CalibPoint.One;

            // A redo starts another thread. The earlier thread ends only if it sees the flag set,
            // and the flag is cleared again here.
            Thread t = new Thread(new ThreadStart(RunTillApplyCalibPointClicked));
            t.Start();

            // The AirSat default means a type is already chosen when Apply runs outside Salinity
            // mode.
            if (string.IsNullOrEmpty(this.SelectedCalibPointType1))
            {
                this.SelectedCalibPointType1 = DoCalibPointType.AirSat.ToString();
            }

            if (string.IsNullOrEmpty(this.StandardValue1))
            {
                // This default is shown only when no standard has been entered yet.
                this.StandardValue1 = "9.09";
            }
            // The value stays "Pending..." until the post-calibration reading arrives after apply.
            this.PostCalibrationValue1 = "Pending...";
        }

        /// <summary>
        /// In Salinity mode a point 1 standard that cannot be parsed shows an alert and returns
        /// before polling starts.
        /// </summary>
        private void StartCalibPoint2()
        {
            if (activeCalibParam == DOCalibParam.Salinity)
            {
                float value;
                if (!float.TryParse(this.StandardValue1, out value))
                {
                    UIMessageController.DisplayCustomAlert("Please enter valid standard value");
                    return;
                }

                // The suggested point 2 standard is taken from the bucket point 1 did not use: 0.0
                // when point 1 was in bucket 1, otherwise 9.09.
                if (GetBucketNumber(value) == 1)
                {
                    StandardValue2 = "0.0";
                }
                else
                {
                    StandardValue2 = "9.09";
                }
            }
            else
            {
                // Point 2 defaults to the opposite type from point 1.
                if (SelectedCalibPointType1 == DoCalibPointType.AirSat.ToString())
                {
                    SelectedCalibPointType2 = DoCalibPointType.Zero.ToString();
                }
                else
                {
                    SelectedCalibPointType2 = DoCalibPointType.AirSat.ToString();
                }
            }

            this.CalibPoint2 = "2";
            // The active point switches to Two before polling starts, so the shared handlers write
            // into the point 2 fields.
            this.applyCalibPointClicked = false;
            this.activeCalibPoint = CalibPoint.Two;
            this.PostCalibrationValue2 = "Pending...";

            // The new thread runs RunTillApplyCalibPointClicked until the flag cleared above is
            // set again.
            Thread t = new Thread(new ThreadStart(RunTillApplyCalibPointClicked));
            t.Start();
        }

        /// <summary>
        /// Any QC value not in QCScore maps to "White".
        /// </summary>
        string GetQCScoreColor(int QCValue)
        {
            switch (QCValue)
            {
                case (int)QCScore.Bad:
                    return "Red";

                case (int)QCScore.Attention:
                    return "Orange";

                case (int)QCScore.Good:
                    return "Green";

                default:
                    return "White";
            }
        }

        /// <summary>
        /// The bucket is the zero-based index of the first standards range that contains the value:
        /// CalibPoint 1 gives 0 and CalibPoint 2 gives 1. A value outside every range also returns
        /// 0, the same as the first range.
        /// </summary>
        private byte GetBucketNumber(float standardValue)
        {
            // Ranges are checked in list order, and the first match wins. For example, with
            // CalibPoint 1 as 0–1 and CalibPoint 2 as 8–10, 0 gives 0, 9.09 gives 1, and 5 falls
            // through to the default 0.
            byte bucketNumber = 0;

            foreach (var item in standardValuesRange)
            {
                if (item.Min <= standardValue && standardValue <= item.Max)
                {
                    // The CalibPoint number is turned into a zero-based byte, so CalibPoint 2
                    // becomes bucket 1.
                    bucketNumber = (byte)(item.CalibPoint - 1);
                    return bucketNumber;
                }
            }

            return bucketNumber;
        }

        /// <summary>
        /// Polls stability, pre-calibration value, temperature and salinity or barometer until
        /// Apply, Complete or Close sets applyCalibPointClicked. The flag is re-checked before each
        /// request so the loop stops sending as soon as the point is applied.
        /// </summary>
        private void RunTillApplyCalibPointClicked()
        {
            // Each round sends one stability request and then up to three more requests. Every
            // callback stores its result into the point that is active when it runs.
            while (!this.applyCalibPointClicked)
            {
                // Stability is requested before the flag is checked again, so one stability
                // request can still go out after Apply.
                this.calibController.GetDataStability(this.stabilityHandler);

                if (!applyCalibPointClicked)
                {
                    this.calibController.GetTempListData(this.tempListDataHandlerPre);
                }

                if (!applyCalibPointClicked)
                {
                    this.commonController.GetTemperatureData(temperatureHandler);
                }

                if (!applyCalibPointClicked)
                {
                    // The third reading follows the calibration parameter and fills CommonParam1
                    // or CommonParam2.
                    if (activeCalibParam == DOCalibParam.Salinity)
                    {
                        this.commonController.GetSalinityData(salinityHandler);
                    }
                    else
                    {
                        this.commonController.GetBaramoterData(barameterHandler);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// A non-null response is unboxed as int. A null response leaves -1 in place, so the retry
        /// loop in StartCalibrationAsync keeps asking.
        /// </summary>
        void SupportedCalibrationPoints(object sender, EventArgs e)
        {
            GenericDataModel RespModel = (GenericDataModel)e;

            if (RespModel.Response != null)
                this.SupportedCalibPoints = (int)RespModel.Response;
        }

        /// <summary>
        /// Stability is compared without regard to case for the colour. ApplyCalibPoint compares it
        /// to "Unstable" exactly.
        /// </summary>
        void StabilityStatus(object sender, EventArgs e)
        {
            // The status is a string. It is written to whichever point is active, along with a red
            // or green colour.
            GenericDataModel RespModel = (GenericDataModel)e;

            if (RespModel.Response != null)
            {
                var status = (string)RespModel.Response;

                if (this.activeCalibPoint == CalibPoint.One)
                {
                    this.DataStability1 = status;

                    // Any status other than "unstable", ignoring case, shows green.
                    if (status.ToLower() == UnStable.ToLower())
                    {
                        this.StabilityColor1 = Color.Red;
                    }
                    else
                    {
                        this.StabilityColor1 = Color.Green;
                    }

                }
                else if (CalibPoint.Two == this.activeCalibPoint)
                {
                    this.DataStability2 = status;

                    if (status.ToLower() == UnStable.ToLower())
                    {
                        this.StabilityColor2 = Color.Red;
                    }
                    else
                    {
                        this.StabilityColor2 = Color.Green;
                    }
                }
            }
        }

        /// <summary>
        /// The score is stored as a colour name, which is what the completion message shows.
        /// </summary>
        void QcScoreData(object sender, EventArgs e)
        {
            // The response is read as a QCModel, and its score is narrowed to a byte before it is
            // mapped to a colour name.
            GenericDataModel RespModel = (GenericDataModel)e;

            if (RespModel.Response != null)
            {
                var response = RespModel.Response as QCModel;
                // The colour name is stored in qcScore, which ends the retry loop in
                // CompleteCalibration.
                byte QCvalue = (byte)response.QCScore;
                qcScore = this.GetQCScoreColor(QCvalue);
            }
        }

        /// <summary>
        /// The first value of the list becomes the post-calibration value. It has 2 decimals in
        /// Salinity mode and 1 otherwise.
        /// </summary>
        void GetTemperaryListData(object sender, EventArgs e)
        {
            // Triggered by the GetTempListData calls in the apply methods. Only the point active
            // at that moment is updated.
            GenericDataModel RespModel = (GenericDataModel)e;

            if (RespModel.Response != null)
            {
                var tempList = (List<float>)RespModel.Response;

                if (this.activeCalibPoint == CalibPoint.One)
                {
                    // A null or empty list leaves the post value as it was, for example still
                    // "Pending...".
                    if (tempList != null && tempList.Any())
                    {
                        if (activeCalibParam == DOCalibParam.Salinity)
                        {
                            this.PostCalibrationValue1 = Utility.Instance.GetRoundedFloatValue(tempList[0], 2).ToString();
                        }
                        else
                        {
                            this.PostCalibrationValue1 = Utility.Instance.GetRoundedFloatValue(tempList[0], 1).ToString();
                        }
                    }
                    return;
                }

                if (CalibPoint.Two == this.activeCalibPoint)
                {
                    if (tempList != null && tempList.Any())
                    {
                        if (activeCalibParam == DOCalibParam.Salinity)
                        {
                            this.PostCalibrationValue2 = Utility.Instance.GetRoundedFloatValue(tempList[0], 2).ToString();
                        }
                        else
                        {
                            this.PostCalibrationValue2 = Utility.Instance.GetRoundedFloatValue(tempList[0], 1).ToString();
                        }
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// An empty or null list is ignored, so the wait loop in the apply methods keeps polling.
        /// </summary>
        void GetTempCoefficientsData(object sender, EventArgs e)
        {
            // Stores the controller's list reference in place of the cleared list, which makes the
            // Count check in the apply waits pass.
            GenericDataModel RespModel = (GenericDataModel)e;

            if (RespModel.Response != null)
            {
                var tempList = (List<float>)RespModel.Response;

                if (tempList != null && tempList.Any())
                {
                    this.tempCoEfficients = tempList;
                }
            }
        }

        /// <summary>
        /// Triggered on every poll round. It writes the first value to the active point's
        /// pre-calibration field, with two decimals in Salinity mode and one otherwise.
        /// </summary>
        void GetTemperaryListDataPre(object sender, EventArgs e)
        {
            GenericDataModel RespModel = (GenericDataModel)e;

            if (RespModel.Response != null)
            {
                var tempList = (List<float>)RespModel.Response;

                if (this.activeCalibPoint == CalibPoint.One)
                {
                    if (tempList != null && tempList.Any())
                    {
                        if (activeCalibParam == DOCalibParam.Salinity)
                        {
                            this.PreCalibraionValue1 = Utility.Instance.GetRoundedFloatValue(tempList[0], 2).ToString();
                        }
                        else
                        {
                            this.PreCalibraionValue1 = Utility.Instance.GetRoundedFloatValue(tempList[0], 1).ToString();
                        }
                    }
                    return;
                }

                if (CalibPoint.Two == this.activeCalibPoint)
                {
                    if (tempList != null && tempList.Any())
                    {
                        if (activeCalibParam == DOCalibParam.Salinity)
                        {
                            this.PreCalibraionValue2 = Utility.Instance.GetRoundedFloatValue(tempList[0], 2).ToString();
                        }
                        else
                        {
                            this.PreCalibraionValue2 = Utility.Instance.GetRoundedFloatValue(tempList[0], 1).ToString();
                        }
                    }
                    return;
                }

            }
        }

        /// <summary>
        /// Runs only in Salinity mode. The salinity is written with two decimals to the active
        /// point's common parameter.
        /// </summary>
        void GetSalinitytData(object sender, EventArgs e)
        {
            GenericDataModel RespModel = (GenericDataModel)e;

            if (RespModel.Response != null)
            {
                var value = (List<float>)RespModel.Response;

                if (this.activeCalibPoint == CalibPoint.One)
                {
                    if (value != null && value.Any())
                    {
                        CommonParam1 = Utility.Instance.GetRoundedFloatValue(value[0], 2).ToString();
                    }
                    return;
                }

                if (CalibPoint.Two == this.activeCalibPoint)
                {
                    if (value != null && value.Any())
                    {
                        CommonParam2 = Utility.Instance.GetRoundedFloatValue(value[0], 2).ToString();
                    }
                    return;
                }

            }
        }

        /// <summary>
        /// Runs in the Barometer and Air Saturation modes. The reading is written with one decimal.
        /// </summary>
        void GetBarometerData(object sender, EventArgs e)
        {
            GenericDataModel RespModel = (GenericDataModel)e;

            if (RespModel.Response != null)
            {
                var value = (List<float>)RespModel.Response;

                if (this.activeCalibPoint == CalibPoint.One)
                {
                    if (value != null && value.Any())
                    {
                        CommonParam1 = Utility.Instance.GetRoundedFloatValue(value[0], 1).ToString();
                    }
                    return;
                }

                if (CalibPoint.Two == this.activeCalibPoint)
                {
                    if (value != null && value.Any())
                    {
                        CommonParam2 = Utility.Instance.GetRoundedFloatValue(value[0], 1).ToString();
                    }
                    return;
                }

            }
        }

        /// <summary>
        /// An empty or null list is ignored, so the wait loop in the apply methods keeps polling.
        /// </summary>
        void CoefficientsRange(object sender, EventArgs e)
        {
            // Stores the controller's list as the flat low/high pairs that
            // CheckCoEfficientsValidity reads.
            GenericDataModel RespModel = (GenericDataModel)e;

            if (RespModel.Response != null)
            {
                var data = (List<float>)RespModel.Response;
                if (data != null && data.Any())
                {
                    this.coEfficientsRange = data;
                }
            }
        }

        /// <summary>
        /// The temperature is written with three decimals, more than any other reading here, and is
        /// later parsed back as an input.
        /// </summary>
        void GetTemperatureData(object sender, EventArgs e)
        {
            GenericDataModel RespModel = (GenericDataModel)e;

            if (RespModel.Response != null)
            {
                var value = (List<float>)RespModel.Response;

                if (this.activeCalibPoint == CalibPoint.One)
                {
                    if (value != null && value.Any())
                    {
                        this.Temperature1 = Utility.Instance.GetRoundedFloatValue(value[0], 3).ToString();
                    }
                    return;
                }

                if (CalibPoint.Two == this.activeCalibPoint)
                {
                    if (value != null && value.Any())
                    {
                        this.Temperature2 = Utility.Instance.GetRoundedFloatValue(value[0], 3).ToString();
                    }
                    return;
                }

            }
        }

        /// <summary>
        /// Stores any non-null response without checking it. An empty list is kept and later fails
        /// CheckStandardValueInRange.
        /// </summary>
        void GetStandardsRange(object sender, EventArgs e)
        {
            GenericDataModel RespModel = (GenericDataModel)e;

            if (RespModel.Response != null)
                this.standardValuesRange = (List<SensorRange>)RespModel.Response;


        }

        /// <summary>
        /// The button is disabled and a message is shown for a fixed 30 seconds. The wiper's real
        /// progress is not checked.
        /// </summary>
        void StartWiper()
        {
            // The UI is updated before the wiper request is sent.
            IsWipingMessageVisible = true;
            IsWiping = false;

            // The wiper is started through the shared TurbidityCalibrationController instance, not
            // through this view model's controllers.
            TurbidityCalibrationController.Instance.StartWiper();

            // The wait runs on a pool task so that it does not block the thread that ran the
            // command.
            Task.Run(() =>
          {
              CheckWipingStatus();
          });

        }

        void CheckWipingStatus()
        {
            // A fixed 30000 ms, that is 30 s, after which the button comes back.
            Thread.Sleep(30000);
            IsWipingMessageVisible = false;
            IsWiping = true;
        }

        /// <summary>
        /// Starts a background loop that keeps averaging mode off until isCalibraionActive turns
        /// false. CompleteCalibration turns averaging mode back on afterwards.
        /// </summary>
        void StartThreadForAveragingMode()
        {
            Task.Run(() =>
            {
                // While calibration is active, averaging mode is disabled again about every 25
                // seconds. The inner loop sleeps one second at a time, so a Close or Complete ends
                // the loop within about a second and not after the full 25.
                while(isCalibraionActive) 
                {
                    // Called at once when the loop starts, and then at the top of each 25-second
                    // cycle.
                    DisableAveragingMode();

                for (int i = 0; i < 25; i++)
                {
                    Thread.Sleep(1000);
                        if (!IsCalibraionActive)
                    {
                        break;
                    }
                }
            }
            });
      
        }

        /// <summary>
        /// The counterpart of EnableDoAveragingModeForCalibration, which CompleteCalibration calls
        /// once the loop has stopped.
        /// </summary>
        void DisableAveragingMode()
        {
            commonController.DisableDoAveragingModeForCalibration();
        }
    }
}
