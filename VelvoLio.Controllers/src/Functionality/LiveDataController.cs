/*
 * Keeps one shared controller that asks the connected instrument network for device information,
 * parameter codes, instrument IDs and live readings, and turns each live reply into display-ready
 * parameter models. Requests go out through CommunicationController, and one of this class's
 * private events is passed as the reply callback; the constructor attaches handlers to four of
 * those events. The parameter-code reply builds a display layout in which every reported code gets
 * a DataIndex into the flat value list of later live replies, and derived entries are computed
 * from other readings. Each live reply whose value count matches that layout is copied,
 * unit-converted, completed with derived values and visibility flags, stored in liveDataModelNew
 * and announced through MessagingCenter. Two Device.StartTimer loops retry setup requests and
 * watch the connection, and each stops once its CancellationTokenSource field is set.
 */
using VelvoLio.Common;
using VelvoLio.Controller;
using VelvoLio.Handlers;
using VelvoLio.Models;
using VelvoLio.Models.DatabaseModels;
using VelvoLio.Models.PresentationModels;
using VelvoLio.Models.ResponseModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace VelvoLio.Controllers.Functionality
{
    public partial class LiveDataController
    {
        /// <summary>
        /// Handlers stored by SubscribeLiveDataStatus; a second call overwrites them rather than
        /// adding to them.
        /// </summary>
        EventHandler vmEventBatteryRemainingLiveStatus;
        EventHandler vmEventLoggingSpaceLiveStatus;
        /// <summary>
        /// Handlers stored by SubscribeLiveData; each call replaces the earlier handlers.
        /// </summary>
        EventHandler vmEventBatteryRemaining;
        EventHandler vmEventLoggingSpace;
        EventHandler vmEventLiveData;
        /// <summary>
        /// Reply callbacks handed to CreateAndSendRequest. The constructor attaches handlers to the
        /// live-data, instrument-ID, param-code and all-device-info events.
        /// </summary>
        event EventHandler liveDataControllerEvent;
        event EventHandler instrumentIDControllerEvent;
        event EventHandler smartQCControllerEvent;
        event EventHandler paramCodeControllerEvent;
        event EventHandler allDeviceInfoControllerEvent;
        /// <summary>
        /// The one and only private LiveDataController object
        /// </summary>
        private static LiveDataController instance = null;

        /// <summary>
        /// Returns the one and only (singleton) instance of LiveDataController object.
        /// </summary>
        public static LiveDataController Instance
        {
            get
            {
                // The controller is created on first access. After DisconnectDevice clears the
                // field, the next access builds a fresh controller with empty lists and newly
                // attached handlers.
                if (instance == null)
                {
                    instance = new LiveDataController();
                }
                return instance;
            }
        }

        #region Properties
        /// <summary>
        /// Latest fully computed values, replaced as a whole by SetValuesForParameters for every
        /// accepted live reply; hidden entries stay in it, marked by IsVisible.
        /// </summary>
        public IList<Models.LiveDataModel> liveDataModelNew = new List<Models.LiveDataModel>();
        /// <summary>
        /// Display layout built from the param-code reply and sorted by VisibilityOrder; each
        /// entry's DataIndex points into ListData of a live reply.
        /// </summary>
        public IList<Models.LiveDataModel> liveDataParametersModel = new List<Models.LiveDataModel>();
        /// <summary>
        /// Derived entries from the last InitializeParametersForLiveData call; they are also merged
        /// into the layout.
        /// </summary>
        private IList<Models.LiveDataModel> sigmaDataModels = new List<Models.LiveDataModel>();
        private IList<Models.LiveDataModel> doLocalBModels = new List<Models.LiveDataModel>();
        private IList<Models.LiveDataModel> sigmaTDataModels = new List<Models.LiveDataModel>();
        private IList<Models.LiveDataModel> resistivityDataModels = new List<Models.LiveDataModel>();
        /// <summary>
        /// Result handed to vmSerialEvent when the setup timer stops: Response is true after setup
        /// finished and false after CancelScan.
        /// </summary>
        GenericDataModel modelEventLandingPageModel;
        /// <summary>
        /// Stop flag for the setup timer: null while it should keep ticking, non-null once setup is
        /// done or cancelled.
        /// </summary>
        internal CancellationTokenSource cancellationParamList = null;
        /// <summary>
        /// Stop flag with the same role for the status timer started by GetMainMenuIconStatuses.
        /// </summary>
        internal CancellationTokenSource cancellationParamListLiveStatus = null;
        /// <summary>
        /// One-shot handler from GetParamsForLiveData, invoked and cleared when the setup timer
        /// stops.
        /// </summary>
        EventHandler vmSerialEvent;
        #endregion Properties


        #region Properties

        /// <summary>
        /// Cleared by DisconnectDevice, together with Memory.
        /// </summary>
        public string BatteryPercentage { get; set; } = string.Empty;

        public string Memory { get; set; } = string.Empty;
        public string OriginalMemory { get; set; } = string.Empty;

        /// <summary>
        /// Set by GetSmartQC. While it is true, GetLiveData sends nothing and the live-data handler
        /// discards replies.
        /// </summary>
        public bool IsBusy;

        /// <summary>
        /// Number of raw codes in the last param-code reply, counted before derived entries are
        /// added and before unit filtering. A live reply is used only when it carries exactly this
        /// many values.
        /// </summary>
        private int parametersCountIn2BCommand;

        /// <summary>
        /// Attaches the reply handlers once per instance. Because DisconnectDevice drops the
        /// instance, a new controller attaches its own set.
        /// </summary>
        public LiveDataController()
        {
            liveDataControllerEvent += LiveDataController_liveDataEvent;
            instrumentIDControllerEvent += LiveDataController_instrumentIDControllerEvent;
            paramCodeControllerEvent += LiveDataController_paramCodeControllerEvent;
            allDeviceInfoControllerEvent += LiveDataController_allDeviceInfoControllerEvent;
        }

        /// <summary>
        /// Handles the reply to command 1. A null model, a null response or a response that is not
        /// a List&lt;AllDeviceInfoModel&gt; is ignored. A matching list replaces
        /// Utility.ListAllDevInfo, which the setup timer checks for emptiness.
        /// </summary>
        private void LiveDataController_allDeviceInfoControllerEvent(object sender, EventArgs e)
        {
            GenericDataModel specificControllerModel = e as GenericDataModel;

            if (specificControllerModel == null || specificControllerModel.Response == null)
            {
                return;
            }
            if (specificControllerModel.Response is List<AllDeviceInfoModel> allDevInfoList)
            {
                Utility.Instance.ListAllDevInfo = allDevInfoList;
                // DeviceSerial keeps its previous value when no entry has the ParameterName
                // "SerialNumber".
                AllDeviceInfoModel find = allDevInfoList.FirstOrDefault(a => a.ParameterName == "SerialNumber");
                if (find != null)
                {
                    Utility.Instance.DeviceSerial = find.SerialNumber;
                }
            }

        }
        #endregion Properties

        #region Public methods

        /// <summary>
        /// Update item's SelectedUnit
        /// </summary>
        /// <param name="parameterCode">The parameter code</param>
        /// <param name="selectedUnit">The selected unit</param>
        public void UpdateSelectedUnit(int parameterCode, string selectedUnit)
        {
            // Only the first entry with this code changes; when two devices report the same code,
            // the other entries keep their old unit. An unknown code changes nothing. The next
            // layout rebuild overwrites the unit with the database's selected unit.
            LiveDataModel liveDataModelPoint = liveDataParametersModel.FirstOrDefault(x => x.ParamCode == parameterCode);
            if (liveDataModelPoint != null)
            {
                liveDataModelPoint.Unit = selectedUnit;
            }
        }


        /// <summary>
        /// Stores the view-model handlers for battery, logging memory and live data, replacing any
        /// set before.
        /// </summary>
        public void SubscribeLiveData(EventHandler batteryEvent, EventHandler loggingMemoryEvent, EventHandler livedataEvent)
        {
            vmEventBatteryRemaining = batteryEvent;
            vmEventLoggingSpace = loggingMemoryEvent;
            vmEventLiveData = livedataEvent;
        }

        /// <summary>
        /// Starts setup. The requests below only send; their replies arrive later through the
        /// handlers. The 2-second timer started at the end keeps checking, and retrying, until both
        /// device info and the parameter layout are present.
        /// </summary>
        public void GetParamsForLiveData(EventHandler serialEvent)
        {
            vmSerialEvent = serialEvent;
            // Clearing the flag lets the new timer run; a leftover non-null value would stop it on
            // its first tick.
            cancellationParamList = null;
            GetAllDeviceInfo();
            GetParamCode();
            QCController.Instance.PollForQCScore();
            // Uses DeviceTypeCodeList as it is at this moment; nothing is sent while it is still
            // null.
            GetInstrumentID();
            // Device.StartTimer calls GetParameters every 2000 ms for as long as it returns true.
            Device.StartTimer(TimeSpan.FromMilliseconds(2000), GetParameters);
        }
        /// <summary>
        /// Each tick either stops the timer or schedules a background check. Example: if both
        /// replies arrive within the first 2 s, the check at the 2 s tick sets the flag with
        /// Response true, and the 4 s tick hands that model to vmSerialEvent and returns false.
        /// </summary>
        private bool GetParameters()
        {
            if (cancellationParamList != null)
            {
                // Swaps in a fresh source and cancels the one that was set, so the field stays
                // non-null. The handler is invoked at most once because it is cleared right after.
                Interlocked.Exchange(ref cancellationParamList, new CancellationTokenSource()).Cancel();
                if (vmSerialEvent != null)
                {
                    vmSerialEvent.Invoke(this, modelEventLandingPageModel);
                    vmSerialEvent = null;
                }
                return false;
            }
            // The check runs on a worker thread, so a flag it sets is only seen by a later tick.
            // Meanwhile this tick returns true.
            Task.Run(() =>
            {
                // Device info is checked first; while it is missing, only that request is re-sent
                // on this tick, even if the layout is also missing.
                if (Utility.Instance.ListAllDevInfo == null || Utility.Instance.ListAllDevInfo.Count == 0)
                {
                    GetAllDeviceInfo();
                    return;
                }
                // Runs only once device info exists; it re-requests the parameter codes until the
                // param-code handler has filled the layout.
                if (liveDataParametersModel == null || liveDataParametersModel.Count == 0)
                {                
                    GetParamCode();    
                    return;
                }
                // Both results are present: the destination is reset to four zero bytes and the
                // stop flag is set with a true result for the next tick to report.
                AddressHandler.Instance.DestinationAddress = new byte[4];
                cancellationParamList = new CancellationTokenSource();
                modelEventLandingPageModel = new GenericDataModel();
                modelEventLandingPageModel.Response = true;
            });
            return true;
        }

        public void SubscribeLiveDataStatus(EventHandler batteryEvent, EventHandler loggingMemoryEvent)
        {
            vmEventBatteryRemainingLiveStatus = batteryEvent;
            vmEventLoggingSpaceLiveStatus = loggingMemoryEvent;
        }


        /// <summary>
        /// Sets the same stop flag as a finished setup, but with Response false, so the next
        /// setup-timer tick hands false to vmSerialEvent and stops. If no setup timer is running,
        /// it only resets the destination and the stored result.
        /// </summary>
        public void CancelScan()
        {
            AddressHandler.Instance.DestinationAddress = new byte[4];
            cancellationParamList = new CancellationTokenSource();
            modelEventLandingPageModel = new GenericDataModel();
            modelEventLandingPageModel.Response = false;
        }
        /// <summary>
        /// Clears the temporary battery and memory values and the stop flag, then ticks every 10 s.
        /// </summary>
        public void GetMainMenuIconStatuses()
        {
            TempBatteryPercentage = string.Empty;
            TempMemory = string.Empty;
            cancellationParamListLiveStatus = null;
            Device.StartTimer(TimeSpan.FromMilliseconds(10000), GetParametersForLiveStatus);
        }
        public string TempBatteryPercentage { get; set; }
        public string TempMemory { get; set; }
        /// <summary>
        /// Returns false, which ends the timer, when the stop flag is set or the connection status
        /// is not Connected. When the flag is set, the source it held is cancelled and a fresh one
        /// stays in the field. Otherwise it returns true and the timer keeps ticking.
        /// </summary>
        public bool GetParametersForLiveStatus()
        {
            if (cancellationParamListLiveStatus != null)
            {
                Interlocked.Exchange(ref cancellationParamListLiveStatus, new CancellationTokenSource()).Cancel();
                return false;
            }
            if (CommunicationController.Instance.CurrentCommunicationStatus != CommunicationStatus.Connected)
            {
                return false;
            }
            return true;
        }

        #endregion Public methods

        #region Event handler
        /// <summary>
        /// Handles instrument-ID replies from both GetInstrumentID requests. The direct cast throws
        /// if e is not a GenericDataModel.
        /// </summary>
        private void LiveDataController_instrumentIDControllerEvent(object sender, EventArgs e)
        {
            GenericDataModel specificControllerModel = (GenericDataModel)e;
            if (specificControllerModel != null)
            {
                // The device is found through the destination address of the request that produced
                // this reply. A response that is not a string stores null as InstrumentId.
                AddressUtil.GetDevice(instance.DeviceTypeCodeList, specificControllerModel.RequestPacket.DestinationAddress).InstrumentId = specificControllerModel.Response as string;
            }
        }
        /// <summary>
        /// Handles the param-code reply. A null response leaves everything unchanged.
        /// </summary>
        private void LiveDataController_paramCodeControllerEvent(object sender, EventArgs e)
        {
            GenericDataModel specificControllerModel = (GenericDataModel)e;
            if (specificControllerModel.Response == null)
            {
                return;
            }
            // The result of the as-cast is stored before the null check, so a response of another
            // type sets DeviceTypeCodeList to null.
            DeviceTypeCodeList = specificControllerModel.Response as List<AddressDataParamListModel>;
            if (DeviceTypeCodeList != null)
            {
                foreach (var response in DeviceTypeCodeList)
                {
                    // Display serials must be set before InitializeParametersForLiveData, which
                    // copies them onto every LiveDataModel it creates.
                    response.SerialNumber = Utility.Instance.GetSerialNumberForDisplay(response.Address);
                }
                InitializeParametersForLiveData(DeviceTypeCodeList);
                // Addresses are published in list order, the same order in which the layout
                // numbers its DataIndex values.
                var destAdd = DeviceTypeCodeList.Select(a=> a.Address).ToList();
                AddressHandler.Instance.DestinationAddressCollection = destAdd;
            }
        }

        private void LiveDataController_liveDataEvent(object sender, EventArgs e)
        {            
            // Replies that arrive while GetSmartQC has marked the controller busy are dropped, not
            // queued.
            if (IsBusy)
            {
                return;
            }
            GenericDataModel specificControllerModel = (GenericDataModel)e;
            if (specificControllerModel.Response == null)
            {
                return;
            }

            AddressDataListModel response = specificControllerModel.Response as AddressDataListModel;
            if (response != null)
            {
                // DataIndex values were numbered against the last param-code reply, so a reply
                // with a different value count would not line up with them and could index past
                // ListData. Example: codes [18, 14] on one address and [19] on another give a
                // count of 3; a reply with 4 values is ignored.
                if (parametersCountIn2BCommand != response.ListData.Count)
                {
                    return;
                }

                SetValuesForParameters(liveDataParametersModel, response);

                // Sent only after liveDataModelNew has been replaced. The sender and the message
                // name are both the string "LiveDataPoint".
                MessagingCenter.Send<string>("LiveDataPoint", "LiveDataPoint");
            }
        }

        #endregion Event handler

        #region Private method(s)

        /// <summary>
        /// Populates the DisplayValue for a collection of LiveDataPoints 
        /// </summary>
        /// <param name="listOfLiveData">The list of LiveDataPoints</param>
        /// <returns>list of LiveDataPoint</returns>
        public List<LiveDataModel> PopulateDisplayValue(List<LiveDataModel> listOfLiveData)
        {
            // Works on the caller's objects: each item's ParamDisplayValue is overwritten in
            // place, and the same items are returned in a new list. Any exception, including a
            // null argument failing on Count, returns the argument itself, with the items
            // processed before the failure already changed.
            try
            {
                List<LiveDataModel> liveDataList = new List<LiveDataModel>(listOfLiveData.Count);
                foreach (LiveDataModel liveData in listOfLiveData)
                {
                    // Finite values are rounded to the decimal count that the unit utility picks
                    // for this code, value and unit.
                    if (!float.IsNaN(liveData.ParamValue) && !float.IsInfinity(liveData.ParamValue))
                    {
                        liveData.ParamDisplayValue = Utility.Instance.GetRoundedFloatValue(liveData.ParamValue, UnitConversionUtility.Instance.GetNumberOfDecimalsPointForSensorParameter(liveData.ParamCode, liveData.ParamValue, liveData.Unit));
                    }
                    else if (liveData.ParamCode == 97 || liveData.ParamCode == 98 || liveData.ParamCode == 93)
                    {
                        liveData.ParamDisplayValue = string.Empty;
                    }
                    else
                    {
                        liveData.ParamDisplayValue = liveData.ParamValue.ToString();
                    }
                    liveDataList.Add(liveData);
                }
                return liveDataList;
            }
            catch
            {
                return listOfLiveData;
            }
        }

        /// <summary>
        /// Sends one request per device kind found: command 253 with {0, 1} to the sonde address,
        /// and command 255 with {255, 1} to the adapter address. Both can go out, and both replies
        /// reach the same handler, which tells them apart by destination address.
        /// </summary>
        private void GetInstrumentID()
        {
            if (Instance.DeviceTypeCodeList != null)
            {
                if (AddressUtil.IsSondeAvailableInExoNetwork(Instance.DeviceTypeCodeList, out byte[] destinationAddress))
                {
                    CommunicationController.Instance.CreateAndSendRequest<string>(253, new int[] { 0,1 }, new List<byte>(), instrumentIDControllerEvent, destinationAddress, 0, 500);
                }
                if (AddressUtil.IsAdapterInExoNetwork(Instance.DeviceTypeCodeList, out byte[] destinationAddressAdapter))
                {
                    CommunicationController.Instance.CreateAndSendRequest<string>(255, new int[] { 255, 1 }, new List<byte>(), instrumentIDControllerEvent, destinationAddressAdapter, 0, 500);
                }
            }
        }

        /// <summary>
        /// Sends command 1 with no destination address. The reply fills Utility.ListAllDevInfo
        /// through the handler.
        /// </summary>
        public void GetAllDeviceInfo()
        {
            CommunicationController.Instance.CreateAndSendRequest<string>(1, null, new List<byte>(), allDeviceInfoControllerEvent, null, 0, 500);
        }

        /// <summary>
        /// Marks the controller busy before sending command 20 with {0, 21}, so live-data requests
        /// and replies are suppressed for as long as IsBusy stays true.
        /// </summary>
        public void GetSmartQC(int sensor)
        {
            IsBusy = true;
            int[] parameters = new int[] { 0, 21 };
            CommunicationController.Instance.CreateAndSendRequest<string>(20, parameters, new List<byte>(), smartQCControllerEvent, null, 0, 500);
        }

        /// <summary>
        /// This metod is used to retrieve the Live Data
        /// </summary>
        public void GetLiveData()
        {
            if (!IsBusy)
            {
                // Command 44, sent to four zero bytes, expects a float list. Its reply is applied
                // only if its count matches the current layout.
                CommunicationController.Instance.CreateAndSendRequest<List<float>>(44, null, new List<byte>(), liveDataControllerEvent, new byte[] { 0, 0, 0, 0 },0, 500);
            }
        }

        /// <summary>
        /// This metod is used to retrieve the Live Param code for the selected clients
        /// </summary>
        public void GetParamCode()
        {
            // Command 43 with no destination. Its reply rebuilds the layout and resets
            // parametersCountIn2BCommand, so a layout change also changes which live replies are
            // accepted.
            CommunicationController.Instance.CreateAndSendRequest<List<DataListParametersModel>>(43, null, new List<byte>(), paramCodeControllerEvent, null, 0, 500);
        }

        /// <summary>
        /// This metod is used to disconnect the Exo Device
        /// </summary>
        public static void DisconnectDevice()
        {
            // Disconnects, resets shared state in Utility, sets the QC score to -1 and clears the
            // singleton field. The next Instance access makes a new controller, without the old
            // layout, stored handlers or timer flags. Timers already started still call methods on
            // the old object.
            CommunicationController.Instance.DisconnectDevice();
            Utility.Instance.CurrentDeviceType = DeviceType.None;
            Utility.Instance.IntervalLiveData = string.Empty;
            Utility.Instance.DeviceSerial = string.Empty;
            // The field can already be null when Instance has not been accessed since the last
            // disconnect.
            if (instance != null)
            {
                instance.Memory = string.Empty;
                instance.BatteryPercentage = string.Empty;
            }
            Utility.Instance.ListAllDevInfo = null;
            Utility.Instance.QCScore = -1;
            LiveDataController.instance = null;
        }

        /// <summary>
        /// This method is used to initialize the LiveDataModel with the parameters to be displayed
        /// </summary>
        /// <param name="deviceTypeCodeList">The parameters returned by the Param code command</param>
        public void InitializeParametersForLiveData(IList<AddressDataParamListModel> deviceTypeCodeList)
        {
            // Builds the layout in four stages. Each code in the reply becomes one entry with a
            // running DataIndex. Derived entries are added that reuse the DataIndex of their
            // source reading. Codes the database lists as having no unit are dropped. Name, units
            // and order are filled from the database, then the entries are sorted. Example: codes
            // [18, 14] then [19, 63] give 18@0, 14@1, 19@2, 63@3 and a count of 4, plus derived
            // 93@0, 97@2 and 98@2; 65 is not added without code 9.
            var liveDataModelList = GetAllParametersFromAddressParamListResponse(deviceTypeCodeList).ToList();
            // Counted before derived entries are appended and before unit filtering, so it equals
            // the number of raw codes in the reply. The live-data handler compares it with
            // ListData.Count.
            parametersCountIn2BCommand = liveDataModelList.Count;

            resistivityDataModels = GetResistivityParameters(liveDataModelList);
            sigmaDataModels = GetSigmaParameters(liveDataModelList);
            sigmaTDataModels = GetSigmaTParameters(liveDataModelList);
            doLocalBModels = GetDOLocalBParameters(liveDataModelList);

            if (resistivityDataModels != null)
            {
                liveDataModelList.AddRange(resistivityDataModels);
            }
            if (sigmaDataModels != null)
            {
                liveDataModelList.AddRange(sigmaDataModels);
            }
            if (sigmaTDataModels != null)
            {
                liveDataModelList.AddRange(sigmaTDataModels);
            }
            if (doLocalBModels != null)
            {
                liveDataModelList.AddRange(doLocalBModels);
            }

            // Returns new objects that hold only DataIndex, ParamCode and SerialNumber, so names,
            // units and order set on derived entries are dropped here and refilled by the loop
            // below.
            IList<LiveDataModel> modifiedList = ApplyUnitSettingOnParameters(liveDataModelList);

            IList<int> listOfParameterCodes = modifiedList.Select(a => a.ParamCode).ToList();
            IList<ParametersModel> parameterList = DBController.Instance.GetParameterDetails(listOfParameterCodes);
            IList<ParameterInfo> parameterInfoList = DBController.Instance.GetParametersInfo(listOfParameterCodes);

            foreach (LiveDataModel item in modifiedList)
            {
                // First throws if the database has no row for a code, so every remaining code must
                // exist in both tables. The database's selected unit replaces any unit set earlier
                // through UpdateSelectedUnit.
                ParametersModel parameter = parameterList.First(a => a.ParameterCode == item.ParamCode);
                item.VisibilityOrder = parameter.VisibilityOrder;
                item.Unit = parameter.SelectedUnit;

                ParameterInfo paramInfo = parameterInfoList.First(a => a.ParameterCode == item.ParamCode);
                item.ParamName = paramInfo.ParamterName;
                item.PrimaryUnit = paramInfo.PrimaryUnit;
            }
            // OrderBy is stable, so entries with equal VisibilityOrder keep their flattened order.
            modifiedList = modifiedList.OrderBy(a => a.VisibilityOrder).ToList();
            liveDataParametersModel = modifiedList;
        }

        /// <summary>
        /// This mehtod extracts the all LiveDataPoints from the GetParameterListResponse Object
        /// </summary>
        /// <param name="response">The GetParameterListResponse object</param>
        /// <returns>The list of live data points</returns>
        private IList<LiveDataModel> GetAllParametersFromAddressParamListResponse(IList<AddressDataParamListModel> response)
        {
            if (response == null)
            {
                return null;
            }
            List<LiveDataModel> allDataPoints = new List<LiveDataModel>();

            // The counter keeps counting across addresses instead of restarting, so DataIndex is
            // the position in the flattened sequence of all codes, in reply order.
            // UpdateRawValuesForParameters reads ListData at exactly that position.
            int indexCounter = 0;
            foreach (var addressDeviceIndex in response)
            {
                foreach (int paramCode in addressDeviceIndex.ListCode)
                {
                    allDataPoints.Add(new LiveDataModel { ParamCode = paramCode, DataIndex = indexCounter++, SerialNumber = addressDeviceIndex.SerialNumber });
                }
            }
            return allDataPoints;
        }

        /// <summary>
        /// This method returns the parameters related to the Resistivity
        /// </summary>
        /// <param name="allParameters">All the parameters received from the device</param>
        /// <returns>The filtered list of Resistivity parameters</returns>
        private IList<LiveDataModel> GetResistivityParameters(IList<LiveDataModel> allParameters)
        {
            if (allParameters == null)
            {
                return null;
            }
            List<LiveDataModel> resistivityModels = new List<LiveDataModel>();

            // One resistivity entry (code 93) is made per code 18 entry, so two such sensors give
            // two resistivity entries, each tied to its own source.
            List<LiveDataModel> conductivityModels = allParameters.Where(a => a.ParamCode == 18).ToList();
            if (!conductivityModels.Any())
            {
                return new List<LiveDataModel>();
            }
            List<int> paramCodeList = new List<int>() { 93 };
            // First throws if the database has no row for code 93; this lookup happens only when
            // at least one code 18 entry exists.
            ParametersModel resistivityParameter = DBController.Instance.GetParameterDetails(paramCodeList).First();
            ParameterInfo resistivityParameterInfo = DBController.Instance.GetParametersInfo(paramCodeList).First();
            foreach (LiveDataModel liveDataModel in conductivityModels)
            {
                resistivityModels.Add(new LiveDataModel()
                {
                    ParamCode = resistivityParameter.ParameterCode,
                    VisibilityOrder = resistivityParameter.VisibilityOrder,
                    Unit = resistivityParameter.SelectedUnit,
                    ParamName = resistivityParameterInfo.ParamterName,
                    PrimaryUnit = resistivityParameterInfo.PrimaryUnit,
                    /* Adding a new property to keep track of original index of resistivity. Since resitivile index is belows last index (e.g. Retry Count) of RAW data index.
                    Hence needed to keep track the DataIndex of of conductivity data. */
                    DataIndex = liveDataModel.DataIndex,
                    SerialNumber = liveDataModel.SerialNumber

                });
            }
            return resistivityModels;
        }

        /// <summary>
        /// This method returns the parameters related to the Sigma
        /// </summary>
        /// <param name="allParameters">All the parameters received from the device</param>
        /// <returns>The filtered list of Sigma parameters</returns>
        private IList<LiveDataModel> GetSigmaParameters(IList<LiveDataModel> allParameters)
        {
            if (allParameters == null)
            {
                return null;
            }
            // Sigma entries (code 97) need at least one code 19 entry, a code 63 or 35 entry, and
            // a code 14 entry. One entry is made per code 19 entry. The database lookups below run
            // even when these conditions fail.
            var temperatureModels = allParameters.Where(a => a.ParamCode == 19)?.ToList();
            var pressureModel = allParameters.Where(x => x.ParamCode == 63 || x.ParamCode == 35).FirstOrDefault();
            var temperatureModel = allParameters.Where(x => x.ParamCode == 14).FirstOrDefault();

            List<int> paramCodeList = new List<int>() { 97 };
            ParametersModel sigmaDensityModel = DBController.Instance.GetParameterDetails(paramCodeList).First();
            ParameterInfo sigmaParameterInfo = DBController.Instance.GetParametersInfo(paramCodeList).First();
            var sigmaDensityModels = new List<LiveDataModel>();
            if (temperatureModels != null && temperatureModels.ToList().Count > 0 && pressureModel != null && temperatureModel != null)
            {
                foreach (LiveDataModel liveDataModel in temperatureModels)
                {
                    sigmaDensityModels.Add(new LiveDataModel()
                    {
                        ParamCode = sigmaDensityModel.ParameterCode,
                        VisibilityOrder = sigmaDensityModel.VisibilityOrder,
                        Unit = sigmaDensityModel.SelectedUnit,
                        ParamName = sigmaParameterInfo.ParamterName,
                        PrimaryUnit = sigmaParameterInfo.PrimaryUnit,
                        DataIndex = liveDataModel.DataIndex,
                        SerialNumber = liveDataModel.SerialNumber

                    });
                }
            }
            return sigmaDensityModels;
        }

        /// <summary>
        /// This method returns the parameters related to the DOLocalB
        /// </summary>
        /// <param name="allParameters">All the parameters received from the device</param>
        /// <returns>The filtered list of DOLocalB parameters</returns>
        private IList<LiveDataModel> GetDOLocalBParameters(IList<LiveDataModel> allParameters)
        {
            if (allParameters == null)
            {
                return null;
            }
            // One code 65 entry is made per code 9 entry, and only when a code 16 entry exists.
            // UpdateDoLocalBValues later reads that code 16 value.
            var dissolvedOxygenLocalModels = allParameters.Where(a => a.ParamCode == 9)?.ToList();
            var localBaroModel = allParameters.Where(x => x.ParamCode == 16).FirstOrDefault();

            List<int> paramCodeList = new List<int>() { 65 };
            ParametersModel dissolvedOxygenLocalParameter = DBController.Instance.GetParameterDetails(paramCodeList).First();
            ParameterInfo dissolvedOxygenLocalParameterInfo = DBController.Instance.GetParametersInfo(paramCodeList).First();
            var dissolvedOxygenLocalModelList = new List<LiveDataModel>();
            if (dissolvedOxygenLocalModels != null && dissolvedOxygenLocalModels.ToList().Count > 0 && localBaroModel != null)
            {
                foreach (LiveDataModel liveDataModel in dissolvedOxygenLocalModels)
                {
                    dissolvedOxygenLocalModelList.Add(new LiveDataModel()
                    {
                        ParamCode = dissolvedOxygenLocalParameter.ParameterCode,
                        VisibilityOrder = dissolvedOxygenLocalParameter.VisibilityOrder,
                        Unit = dissolvedOxygenLocalParameter.SelectedUnit,
                        ParamName = dissolvedOxygenLocalParameterInfo.ParamterName,
                        PrimaryUnit = dissolvedOxygenLocalParameterInfo.PrimaryUnit,
                        DataIndex = liveDataModel.DataIndex,
                        SerialNumber = liveDataModel.SerialNumber

                    });
                }
            }
            return dissolvedOxygenLocalModelList;
        }

        /// <summary>
        /// This method returns the parameters related to the Sigma-T
        /// </summary>
        /// <param name="allParameters">All the parameters received from the device</param>
        /// <returns>The filtered list of Sigma-T parameters</returns>
        private IList<LiveDataModel> GetSigmaTParameters(IList<LiveDataModel> allParameters)
        {
            if (allParameters == null)
            {
                return null;
            }
            // Like the sigma case but without the pressure requirement: one code 98 entry is made
            // per code 19 entry whenever a code 14 entry exists.
            var temperatureModels = allParameters.Where(a => a.ParamCode == 19)?.ToList();
            var temperatureModel = allParameters.Where(x => x.ParamCode == 14).FirstOrDefault();

            List<int> paramCodeList = new List<int>() { 98 };
            ParametersModel sigmaDensityModel = DBController.Instance.GetParameterDetails(paramCodeList).First();
            ParameterInfo sigmaParameterInfo = DBController.Instance.GetParametersInfo(paramCodeList).First();
            var sigmaDensityModels = new List<LiveDataModel>();
            if (temperatureModels != null && temperatureModels.ToList().Count > 0 && temperatureModel != null)
            {
                foreach (LiveDataModel liveDataModel in temperatureModels)
                {
                    sigmaDensityModels.Add(new LiveDataModel()
                    {
                        ParamCode = sigmaDensityModel.ParameterCode,
                        VisibilityOrder = sigmaDensityModel.VisibilityOrder,
                        Unit = sigmaDensityModel.SelectedUnit,
                        ParamName = sigmaParameterInfo.ParamterName,
                        PrimaryUnit = sigmaParameterInfo.PrimaryUnit,
                        DataIndex = liveDataModel.DataIndex,
                        SerialNumber = liveDataModel.SerialNumber

                    });
                }
            }
            return sigmaDensityModels;
        }

        /// <summary>
        /// This method applies the unitSetting
        /// </summary>
        /// <param name="parametersData">The list of parameters</param>
        /// <returns>The list of parameters with the unit settings applied</returns>
        private IList<LiveDataModel> ApplyUnitSettingOnParameters(IList<LiveDataModel> parametersData)
        {
            if (parametersData == null)
            {
                return null;
            }
            List<LiveDataModel> liveDataModelList = new List<LiveDataModel>();
            // Codes that the database lists as having no unit are left out entirely, derived ones
            // included.
            IList<int> parametersHaveNoUnit = DBController.Instance.GetAllParametersCodeWithoutUnit();
            foreach (LiveDataModel liveDataModel in parametersData)
            {
                if (!parametersHaveNoUnit.Contains(liveDataModel.ParamCode))
                {
                    liveDataModelList.Add(new LiveDataModel
                    {
                        DataIndex = liveDataModel.DataIndex,
                        ParamCode = liveDataModel.ParamCode,
                        SerialNumber = liveDataModel.SerialNumber
                    });
                }
            }
            return liveDataModelList;
        }

        /// <summary>
        /// This mehtod applies the visibility settings to the parameters
        /// </summary>
        /// <param name="parametersData">The list of parameters</param>
        /// <returns>The list of parameters with the Visibility settings applied</returns>
        private IList<LiveDataModel> ApplyVisbilitySettingOnParameters(IList<LiveDataModel> parametersData)
        {
            if (parametersData == null)
            {
                return null;
            }
            // Only sets the IsVisible flags; hidden entries stay in the list with their values,
            // and the same list is returned.
            var visibleParameters = DBController.Instance.GetAllVisibleParametersCode();
            foreach (LiveDataModel item in parametersData)
            {
                item.IsVisible = visibleParameters.Contains(item.ParamCode);
            }
            return parametersData;
        }

        /// <summary>
        /// This method set the raw values, selected unit and converted value for the parameters
        /// </summary>
        /// <param name="liveDataModelParameters">The parameters (Converted Values) to be used to display</param>
        /// <param name="response">The response from the device</param>
        private void SetValuesForParameters(IList<LiveDataModel> liveDataModelParameters, AddressDataListModel response)
        { 
            // Each reply produces new objects in two copy steps, so the stored layout is never
            // modified and every reply starts from the same layout. The derived updates then
            // change the second set of objects in place.
            var liveDataModel = UpdateRawValuesForParameters(liveDataModelParameters, response);
            if (liveDataModel == null)
            {
                return;
            }           
            List<int> paramCodes = liveDataModel.Select(a => a.ParamCode).ToList();
            IList<LiveDataModel> liveDataModelNewTemp = SetValueForSelectedUnit(liveDataModel);
            // A new list holding the same objects, so the in-place derived updates below are
            // already reflected in it when visibility is applied.
            List<LiveDataModel> liveDataModelNew2 = liveDataModelNewTemp.ToList();
            UpdateResistivityValues(liveDataModelNewTemp);
            UpdateSigmaValues(liveDataModelNewTemp);
            UpdateSigmaTValues(liveDataModelNewTemp);
            UpdateDoLocalBValues(liveDataModelNewTemp);
            
            liveDataModelNew = ApplyVisbilitySettingOnParameters(liveDataModelNew2);
        }

        /// <summary>
        /// This method updates the raw value for parameters
        /// </summary>
        /// <param name="liveDataParameters">The parameters (Converted Values) to be used to display</param>
        /// <param name="response">The response from the device</param>
        /// <returns>The parameters with its raw value populated</returns>
        private IList<LiveDataModel> UpdateRawValuesForParameters(IList<LiveDataModel> liveDataParameters, AddressDataListModel response)
        {
            if (liveDataParameters == null || response == null)
            {
                return null;
            }
            var liveDataModelNew = new List<LiveDataModel>();
            foreach (LiveDataModel item in liveDataParameters)
            {
                // A derived entry shares its source's DataIndex, so it starts with the source's
                // raw reading until its derived update overwrites it.
                liveDataModelNew.Add(new LiveDataModel()
                {
                    RawValue = response.ListData[item.DataIndex],
                    DataIndex = item.DataIndex,
                    ParamCode = item.ParamCode,
                    VisibilityOrder = item.VisibilityOrder,
                    Unit = item.Unit,
                    ParamName = item.ParamName,
                    PrimaryUnit = item.PrimaryUnit,
                    SerialNumber = item.SerialNumber
                });
            }

            return liveDataModelNew;
        }

        /// <summary>
        /// This method sets the values for the Resistivity
        /// </summary>
        /// <param name="allParameters">All the parameters</param>
        private void UpdateResistivityValues(IList<LiveDataModel> allParameters)
        {
            // Each code 93 entry is paired with the code 18 entry at the same DataIndex, the link
            // set up in GetResistivityParameters. First throws if no such entry is present.
            var conductivityModels = allParameters.Where(a => a.ParamCode == 18);
            var resistivityModels = allParameters.Where(a => a.ParamCode == 93);
            if (conductivityModels == null || resistivityModels == null)
            {
                return;
            }
            foreach (var resistivityModel in resistivityModels)
            {
                LiveDataModel conductivityDataModel = conductivityModels.First(a => a.DataIndex == resistivityModel.DataIndex);
                // The conversion goes straight to the entry's selected unit, so RawValue and
                // ParamValue both hold the converted number, unlike ordinary entries, whose
                // ParamValue keeps the unconverted reading.
                float resistivityValue = UnitConversionUtility.Instance.ConvertResistivity(conductivityDataModel.RawValue, resistivityModel.Unit);
                resistivityModel.RawValue = resistivityValue;
                resistivityModel.ParamValue = resistivityValue;
                if (float.IsNaN(resistivityValue) || float.IsInfinity(resistivityValue))
                {
                    resistivityModel.ParamDisplayValue = string.Empty;
                }
                else
                {
                    resistivityModel.ParamDisplayValue = Utility.Instance.GetRoundedFloatValue(resistivityValue, UnitConversionUtility.Instance.GetNumberOfDecimalsPointForSensorParameter(resistivityModel.ParamCode, resistivityValue, resistivityModel.Unit));
                }
            }
        }

        private void UpdateSigmaValues(IList<LiveDataModel> allParameters)
        {
            var conductivityModels = allParameters.Where(a => a.ParamCode == 97);
            if (allParameters == null || conductivityModels == null || !conductivityModels.Any())
            {
                return;
            }
            // Each code 97 entry is paired with the code 19 entry at its DataIndex. Pressure comes
            // from the first code 63 or 35 entry in the sorted list and is converted from PSI to
            // bar. Temperature comes from the first code 14 entry. These entries were required
            // when the 97 entries were made, and reading RawValue from a missing one would throw.
            var temperatureModels = allParameters.Where(a => a.ParamCode == 19).ToList();
            var pressureModel = allParameters.Where(x => x.ParamCode == 63 || x.ParamCode == 35).FirstOrDefault().RawValue;
            pressureModel = UnitConversionUtility.Instance.ConvertPressurePSIToBAR(pressureModel);
            var temperatureModel = allParameters.Where(x => x.ParamCode == 14).FirstOrDefault().RawValue;
            foreach (var item in conductivityModels)
            {
                LiveDataModel conductivityDataModel = temperatureModels.First(a => a.DataIndex == item.DataIndex);
                float sigmaDensityValue = (float)CalculateSeaWaterDensity.Instance.CalculateSeawaterSigma((double)conductivityDataModel.RawValue, (double)temperatureModel, (double)pressureModel);
                item.RawValue = sigmaDensityValue;
                item.ParamValue = sigmaDensityValue;
                if (float.IsNaN(sigmaDensityValue) || float.IsInfinity(sigmaDensityValue))
                {
                    item.ParamDisplayValue = string.Empty;
                }
                else
                {
                    item.ParamDisplayValue = Utility.Instance.GetRoundedFloatValue(sigmaDensityValue, UnitConversionUtility.Instance.GetNumberOfDecimalsPointForSensorParameter(item.ParamCode, sigmaDensityValue, item.Unit));
                }
            }
        }

        private void UpdateSigmaTValues(IList<LiveDataModel> allParameters)
        {
            var sigmaTmodels = allParameters.Where(a => a.ParamCode == 98);
            if (allParameters == null || sigmaTmodels == null || !sigmaTmodels.Any())
            {
                return;
            }
            // Same pairing for code 98 against code 19. Only the first code 14 value is used as
            // temperature, and no pressure is involved.
            var temperatureModels = allParameters.Where(a => a.ParamCode == 19).ToList();
    
            var temperatureModel = allParameters.Where(x => x.ParamCode == 14).FirstOrDefault().RawValue;          
            foreach (var item in sigmaTmodels)
            {
                LiveDataModel conductivityDataModel = temperatureModels.First(a => a.DataIndex == item.DataIndex);
                float sigmaDensityValue = (float)CalculateSeaWaterDensity.Instance.CalculateSeawaterSigmaT((double)conductivityDataModel.RawValue, (double)temperatureModel);
                item.RawValue = sigmaDensityValue;
                item.ParamValue = sigmaDensityValue;
                if (float.IsNaN(sigmaDensityValue) || float.IsInfinity(sigmaDensityValue))
                {
                    item.ParamDisplayValue = string.Empty;
                }
                else
                {
                    item.ParamDisplayValue = Utility.Instance.GetRoundedFloatValue(sigmaDensityValue, UnitConversionUtility.Instance.GetNumberOfDecimalsPointForSensorParameter(item.ParamCode, sigmaDensityValue, item.Unit));
                }
            }
        }

        private void UpdateDoLocalBValues(IList<LiveDataModel> allParameters)
        {

            var dLocalBmodels = allParameters.Where(a => a.ParamCode == 65);
            if (allParameters == null || dLocalBmodels == null || !dLocalBmodels.Any())
            {
                return;
            }
            // Each code 65 entry is paired with the code 9 entry at the same DataIndex, and the
            // first code 16 value is used. There is no NaN or infinity branch here, unlike the
            // sigma and resistivity updates, so the rounded text is always set.
            var dissolvedOxygenLocalModels = allParameters.Where(a => a.ParamCode == 9)?.ToList();

            var localBaroModel = allParameters.Where(x => x.ParamCode == 16).First().RawValue;

            foreach (var item in dLocalBmodels)
            {
                LiveDataModel conductivityDataModel = dissolvedOxygenLocalModels.First(a => a.DataIndex == item.DataIndex);
                float sigmaDensityValue = UnitConversionUtility.Instance.GetDOLocalB(conductivityDataModel.RawValue, localBaroModel);
                item.RawValue = sigmaDensityValue;
                item.ParamValue = sigmaDensityValue;
                item.ParamDisplayValue = Utility.Instance.GetRoundedFloatValue(sigmaDensityValue, UnitConversionUtility.Instance.GetNumberOfDecimalsPointForSensorParameter(item.ParamCode, sigmaDensityValue, item.Unit));
            }
        }

        /// <summary>
        /// This method sets the display value for the selected unit
        /// </summary>
        /// <param name="liveDataModelNew">The list of live data models</param>
        /// <returns>The list of live data models with the display values set</returns>
        private IList<LiveDataModel> SetValueForSelectedUnit(IList<LiveDataModel> liveDataModelNew)
        {
            // Display text is converted from the primary unit to the selected unit, while
            // ParamValue is set to the unconverted raw value. Derived entries get text from their
            // source reading here; the derived updates replace it afterwards.
            if (liveDataModelNew == null)
            {
                return null;
            }
            var liveDataModelNewTemp = new List<LiveDataModel>();
            foreach (LiveDataModel item in liveDataModelNew)
            {
                LiveDataModel l = new LiveDataModel()
                {
                    RawValue = item.RawValue,
                    DataIndex = item.DataIndex,
                    ParamCode = item.ParamCode,
                    ParamValue = item.RawValue,
                    VisibilityOrder = item.VisibilityOrder,
                    Unit = item.Unit,
                    ParamName = item.ParamName,
                    PrimaryUnit = item.PrimaryUnit,
                    SerialNumber = item.SerialNumber
                };
                l.ParamDisplayValue = Utility.Instance.GetConvertedParameterValue(item.ParamCode, item.PrimaryUnit, item.Unit, item.RawValue);
                liveDataModelNewTemp.Add(l);
            }
            return liveDataModelNewTemp;
        }

        #endregion Private method(s)

        /// <summary>
        /// Only sends two requests. The layout is rebuilt when the param-code reply is handled, and
        /// values are applied when the live reply is handled; a live reply handled before the new
        /// layout exists is checked against the old count.
        /// </summary>
        public void RefreshParameters()
        {
            this.GetParamCode();
            this.GetLiveData();
        }
    }
}
