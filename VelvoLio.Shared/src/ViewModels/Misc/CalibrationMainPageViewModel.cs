/*
 * Drives the calibration overview screen. It asks each device on the shared LiveDataController
 * device list for its model and QC scores, stores the replies back on that list, and republishes
 * the list and a summary colour for binding. Requests go out through
 * CommunicationController.CreateAndSendRequest with one of four private events as the reply
 * callback. The handlers cast the EventArgs to GenericDataModel and write into the shared list
 * entries, so results only show once ResetListView copies them out. Loading runs on a background
 * task: a refresh, a deployment-status check, then up to three serial-number requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using VelvoLio.Common;
using VelvoLio.Controller;
using VelvoLio.Controllers;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models;
using VelvoLio.Models.Domain;
using VelvoLio.Models.Domain.Enums;
using VelvoLio.Models.RequestModels;
using VelvoLio.Models.ResponseModels;

namespace VelvoLio.Shared.ViewModels.Misc
{
    public partial class CalibrationMainPageViewModel : VMBase
    {
        #region Properties

        /// <summary>
        /// Bound to RefreshSensorList, so each invocation repeats the full query-and-wait cycle.
        /// </summary>
        public ICommand RefreshCommand { get; set; }

        /// <summary>
        /// Summary QC colour for the page, recomputed by ResetListView from GetSummaryQC; it stays
        /// black until the first rebuild.
        /// </summary>
        private Color instrumentQCCOlor;
        public Color InstrumentQCCOlor
        {
            get => instrumentQCCOlor;
            set
            {
                instrumentQCCOlor = value;
                OnPropertyChanged(nameof(InstrumentQCCOlor));
            }
        }

        /// <summary>
        /// When set, the next RefreshSensorList marks this device's QC as unknown (-1) so it is
        /// queried again, then clears this field.
        /// </summary>
        private AddressDataParamListModel SelectedSensor;
        string sensorSerial;
        string lastCalibration;

        private List<AddressDataParamListModel> instrumentAndSensors;
        public List<AddressDataParamListModel> InstrumentAndSensors
        {
            get => instrumentAndSensors;
            set
            {
                instrumentAndSensors = value;
                OnPropertyChanged(nameof(InstrumentAndSensors));
            }
        }

        public SondeDeploymentStatus CurrentSondeDeployedStatus { get; set; }
        /// <summary>
        /// Filled by the serial-number reply handler; the constructor keeps requesting while it is
        /// null or empty, at most three times.
        /// </summary>
        string sondeSerialNumber;



        bool isProgressVisible;

        public bool IsProgressVisible
        {
            get => isProgressVisible;
            set
            {
                isProgressVisible = value;
                OnPropertyChanged(nameof(IsProgressVisible));
            }
        }

        /// <summary>
        /// Private events passed as reply callbacks to CreateAndSendRequest; the constructor wires
        /// each to one handler, so a reply runs only the handler for its request type.
        /// </summary>
        private event EventHandler getAllSensorInfoDataHandler;
        private event EventHandler getSondeDeployedStatusHandler;
        private event EventHandler getSondeSerialDataHandler;

        private event EventHandler getAllSensorQCDataHandler;

        #endregion
        
        #region Constructors


        public CalibrationMainPageViewModel()
        {
            sensorSerial = string.Empty;
            lastCalibration = string.Empty;
            instrumentAndSensors = new List<AddressDataParamListModel>();
            instrumentQCCOlor = Color.Black;
            LiveDataController.Instance.IsBusy = true;
            getAllSensorInfoDataHandler += CalibrationMainPageViewModel_getAllSensorInfoDataHandler;
            getSondeDeployedStatusHandler += CalibrationMainPageViewModel_getSondeDeployedStatusHandler;
            getSondeSerialDataHandler += CalibrationMainPageViewModelr_getSondeSerialDataHandler;
            getAllSensorQCDataHandler += CalibrationMainPageViewModel_getAllSensorQCDataHandler;

            RefreshCommand = new Command(RefreshSensorList);

            // Runs off the UI thread. RefreshSensorList starts its own task and returns,
            // IsSondeDeployed blocks up to 1.5 s, then the serial request is sent and checked
            // every 500 ms, at most three times, stopping once a reply has set sondeSerialNumber.
            Task.Run(() => { DisplayOnLoading(); IsSondeDeployed(); int i = 0; do { GetSondeSerialNumber(); Thread.Sleep(500); i++; } while (i < 3 && string.IsNullOrEmpty(sondeSerialNumber)); });
        }

        /// <summary>
        /// Handles one QC reply; GetMissingSensorQC sends one request per calibration parameter, so
        /// several replies can arrive for the same device.
        /// </summary>
        private void CalibrationMainPageViewModel_getAllSensorQCDataHandler(object sender, EventArgs e)
        {
            var argsData = (GenericDataModel)e;
            if (argsData.Response != null)
            {
                for (int index = 0; index < LiveDataController.Instance.DeviceTypeCodeList.Count; index++)
                {
                    // Addresses are compared as hyphenated hex text, which matches equal byte
                    // contents rather than the same array instance.
                    if (BitConverter.ToString(LiveDataController.Instance.DeviceTypeCodeList[index].Address) == BitConverter.ToString(argsData.SourceAddress))
                    {
                        // -1 means no score yet. The first reply is taken as is and later replies
                        // keep the lowest, e.g. replies 2 then 1 leave 1. The response text must
                        // parse as an integer.
                        if (LiveDataController.Instance.DeviceTypeCodeList[index].QCValue == -1)
                        {
                            LiveDataController.Instance.DeviceTypeCodeList[index].QCValue = Convert.ToInt32(argsData.Response.ToString());
                        }
                        else
                        {
                            LiveDataController.Instance.DeviceTypeCodeList[index].QCValue = Math.Min(LiveDataController.Instance.DeviceTypeCodeList[index].QCValue, Convert.ToInt32(argsData.Response.ToString()));
                        }
                        ResetListView();
                        break;
                    }
                    else if (index == LiveDataController.Instance.DeviceTypeCodeList.Count - 1)
                    {
                        DisplayAllSensors();
                    }
                }
            }
        }

        private void CalibrationMainPageViewModelr_getSondeSerialDataHandler(object sender, EventArgs e)
        {
            var argsData = (GenericDataModel)e;
            if (argsData.Response != null)
            {
                // A non-empty reply ends the constructor's retry loop, which only tests for null
                // or empty.
                sondeSerialNumber = argsData.Response.ToString();
                for (int index = 0; index < LiveDataController.Instance.DeviceTypeCodeList.Count; index++)
                {
                }
            }
        }

        private void CalibrationMainPageViewModel_getSondeDeployedStatusHandler(object sender, EventArgs e)
        {
            var argsData = (GenericDataModel)e;
            if (argsData.Response != null)
            {
                // Response "0" maps to StillDeploying and any other value to Deployed; a null
                // response leaves the status untouched.
                CurrentSondeDeployedStatus = SondeDeploymentStatus.NotDeployed;
                if (argsData.Response.ToString() == "0")
                {
                    CurrentSondeDeployedStatus = SondeDeploymentStatus.StillDeploying;
                    return;
                }
                CurrentSondeDeployedStatus = SondeDeploymentStatus.Deployed;
            }
        }

        /// <summary>
        /// Returns at once and does its work on a background task, with the progress indicator
        /// shown until the rebuild.
        /// </summary>
        public void RefreshSensorList()
        {
            IsProgressVisible = true;
            Task.Run(() =>
            {
                if (SelectedSensor != null)
                {
                    for (int index = 0; index < LiveDataController.Instance.DeviceTypeCodeList.Count; index++)
                    {
                        if (BitConverter.ToString(LiveDataController.Instance.DeviceTypeCodeList[index].Address) == BitConverter.ToString(SelectedSensor.Address))
                        {
                            LiveDataController.Instance.DeviceTypeCodeList[index].QCValue = -1;
                            SelectedSensor = null;
                            break;
                        }
                    }
                }
                // Runs before the info requests below, so a device whose CompositeModelInfo is
                // still unknown gets its calibration parameters looked up with that missing value;
                // a null parameter list skips it until a later refresh.
                GetMissingSensorQC();
                for (int index = 0; index < LiveDataController.Instance.DeviceTypeCodeList.Count; index++)
                {
                    if (LiveDataController.Instance.DeviceTypeCodeList[index].CompositeModelInfo == null)
                    {
                        // Request code 1 returns the device's info list; the info handler stores
                        // the dotted model string on the matching entry.
                        CommunicationController.Instance.CreateAndSendRequest<byte>(1, new int[2] { 0, 0 }, new List<byte>(), getAllSensorInfoDataHandler, LiveDataController.Instance.DeviceTypeCodeList[index].Address, 0, 500);
                    }
                }
                // Replies arrive asynchronously through the handlers, and this fixed 2 s wait is
                // what lets them land before the rebuild. QC replies arriving later rebuild the
                // list themselves, while later info replies only show on a further rebuild.
                Thread.Sleep(2000);
                ResetListView();
                IsProgressVisible = false;
            });
        }

        /// <summary>
        /// Queries only devices whose QCValue is -1, sending one request code 20 per calibration
        /// parameter for the device's model; the QC handler merges the replies.
        /// </summary>
        public void GetMissingSensorQC()
        {
            CalibController calibController = new CalibController();
            for (int index = 0; index < LiveDataController.Instance.DeviceTypeCodeList.Count; index++)
            {
                if (LiveDataController.Instance.DeviceTypeCodeList[index].QCValue == -1)
                {
                    List<byte> calParameters = calibController.GetCalibrationParameters(LiveDataController.Instance.DeviceTypeCodeList[index].CompositeModelInfo);
                    if (calParameters != null)
                    {
                        foreach (var param in calParameters)
                        {
                            CommunicationController.Instance.CreateAndSendRequest<byte>(20, new int[2] { 0, param }, new List<byte>(), getAllSensorQCDataHandler, LiveDataController.Instance.DeviceTypeCodeList[index].Address, 0, 500);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The sonde is the first device whose ListCode contains 41. With none, FirstOrDefault
        /// gives null and that null address is passed to the request.
        /// </summary>
        static byte[] GetSondeAddress() => LiveDataController.Instance.DeviceTypeCodeList.Where(data => data.ListCode.Contains(41)).Select(data => data.Address).FirstOrDefault();

        void GetSondeSerialNumber()
        {
            var sondeAddress = LiveDataController.Instance.DeviceTypeCodeList.Where(data => data.ListCode.Contains(41)).Select(data => data.Address).FirstOrDefault();
            // Request code 5 with an all-zero int pair; the reply sets sondeSerialNumber.
            CommunicationController.Instance.CreateAndSendRequest<byte>(5, new int[2], new List<byte>(), getSondeSerialDataHandler, sondeAddress, 0, 500);
        }

        /// <summary>
        /// Handles a device-info reply, whose response must be a List&lt;AllDeviceInfoModel&gt;
        /// with at least three entries.
        /// </summary>
        private void CalibrationMainPageViewModel_getAllSensorInfoDataHandler(object sender, EventArgs e)
        {
            var argsData = (GenericDataModel)e;
            if (argsData.Response != null)
            {
                List<AllDeviceInfoModel> allDeviceinfoModelList = new List<AllDeviceInfoModel>();
                allDeviceinfoModelList = argsData.Response as List<AllDeviceInfoModel>;

                // Hex text of every "Composite Address" entry without hyphens, joined by commas,
                // e.g. bytes 1A 2B give "1A2B". With two or more such entries the joined text
                // contains a comma and cannot equal any single device address.
                var addressstring = allDeviceinfoModelList.Where(data => data.ParameterName.Contains("Composite Address")).Select(data => BitConverter.ToString(data.ParameterValue).Replace("-", string.Empty));

                var addressstring1 = string.Join(",", addressstring.ToArray());

                // The first three entries' values form a dotted model string such as "1.5.1", the
                // same form as the keys in GetModelWiseHardwareType; GetMissingSensorQC later
                // passes it to CalibController.
                var deploymentString = $"{allDeviceinfoModelList[0].Value}.{allDeviceinfoModelList[1].Value}.{allDeviceinfoModelList[2].Value}";

                for (int i = 0; i < LiveDataController.Instance.DeviceTypeCodeList.Count; i++)
                {
                    if (BitConverter.ToString(LiveDataController.Instance.DeviceTypeCodeList[i].Address).Replace("-", string.Empty).Equals(addressstring1))
                    {
                        LiveDataController.Instance.DeviceTypeCodeList[i].CompositeModelInfo = deploymentString;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Sends request 0xf8 with {0, 1} to the sonde up to three times, 500 ms apart, and stops
        /// once the reply handler has moved the status off NotDeployed; blocks the caller up to 1.5
        /// s.
        /// </summary>
        public void IsSondeDeployed()
        {
            for (int i = 0; i < 3; i++)
            {
                CommunicationController.Instance.CreateAndSendRequest<byte>(0xf8, new int[2] { 0, 1 }, new List<byte>(), getSondeDeployedStatusHandler, GetSondeAddress(), 0, 500);
                Thread.Sleep(500);
                if (CurrentSondeDeployedStatus != SondeDeploymentStatus.NotDeployed)
                    break;
            }
        }

        /// <summary>
        /// Sends the same 0xf8 request with four zero data bytes and no reply handler, waits 1 s,
        /// then re-reads the status through IsSondeDeployed, blocking the caller up to 2.5 s in
        /// all.
        /// </summary>
        public void StopSondeDeployment()
        {
            CommunicationController.Instance.CreateAndSendRequest<byte>(0xf8, new int[2] { 0, 1 }, new List<byte>() { 0, 0, 0, 0 }, null, GetSondeAddress(), 1, 500);
            Thread.Sleep(1000);
            IsSondeDeployed();
        }

        #endregion


        #region Methods


        void DisplayOnLoading()
        {
            RefreshSensorList();
        }
        void DisplayAllSensors()
        {
            // Any exception from the rebuild is caught and dropped, so the summary colour is then
            // not updated.
            try
            {
                for (int i = 0; i < LiveDataController.Instance.DeviceTypeCodeList.Count; i++)
                {
                }
                ResetListView();
            }
            catch (Exception e)
            {
                var mess = e.Message;
            }
        }

        public void ResetListView()
        {
            // The field is the list last handed to the binding, since the property setter stores
            // into it. It is cleared and refilled in place, then copied so the setter raises a
            // change with a new instance.
            instrumentAndSensors.Clear();
            for (int i = 0; i < LiveDataController.Instance.DeviceTypeCodeList.Count; i++)
            {
                // Port text is derived again for each entry on every rebuild.
                LiveDataController.Instance.DeviceTypeCodeList[i].DisplayPort = GetPortNumberString(LiveDataController.Instance.DeviceTypeCodeList[i].Port);
                instrumentAndSensors.Add(LiveDataController.Instance.DeviceTypeCodeList[i]);
            }
            InstrumentAndSensors = new List<AddressDataParamListModel>(instrumentAndSensors);
            InstrumentQCCOlor = (Color)Utility.Instance.GetQCScoreColor((QCValue)GetSummaryQC());
        }

        /// <summary>
        /// The worst score wins: 0 if any parameter QC of any device is 0, else 1 if any is 1, else
        /// 2 if any is 2. With none of these, including an empty list, the result is 0.
        /// </summary>
        int GetSummaryQC()
        {
            var status = 0;
            if (LiveDataController.Instance.DeviceTypeCodeList.Any(a => a.ParameterQcValues.ContainsValue(0)))
            {
                status = 0;
            }
            else if (LiveDataController.Instance.DeviceTypeCodeList.Any(a => a.ParameterQcValues.ContainsValue(1)))
            {
                status = 1;
            }
            else if (LiveDataController.Instance.DeviceTypeCodeList.Any(a => a.ParameterQcValues.ContainsValue(2)))
            {
                status = 2;
            }

            return status;
        }


        /// <summary>
        /// Ports 1 to 7 give "Port: n", e.g. 3 gives "Port: 3", and 0x0C gives "Port: D"; 0, 8 to
        /// 11 and all other values give an empty string.
        /// </summary>
        string GetPortNumberString(int port)
        {
            if (port > 0x00 && port < 0x08)
            {
                return "Port: " + port.ToString();
            }
            else if (port == 0x0C)
            {
                return "Port: D";
            }
            else
            {
                return string.Empty;
            }


        }

        /// <summary>
        /// Builds display text from the device address. Returns empty for model EXOGO in any letter
        /// case, and also when anything throws, such as a null model or an address shorter than
        /// four bytes.
        /// </summary>
        string GetSerialNumberForDisplay(byte[] addressData, string CompositeModelInfo)
        {
            string first;
            string second;
            string third;
            string last;

            int decimalValue;
            string result;

            try
            {
                if (CompositeModelInfo.ToUpper().Equals("EXOGO"))
                {
                    return string.Empty;
                }

                var addressstring = BitConverter.ToString(addressData).Replace("-", "");

                second = addressstring[0].ToString();

                // First hex digit 1 to 9 maps to A to J without I, and A to D maps to K to N; 0, E
                // and F stay as the digit itself.
                switch (addressstring[0])
                {
                    case 'D':
                    case 'd':
                        second = "N";
                        break;

                    case 'C':
                    case 'c':
                        second = "M";
                        break;

                    case 'B':
                    case 'b':
                        second = "L";
                        break;

                    case 'A':
                    case 'a':
                        second = "K";
                        break;

                    case '9':
                        second = "J";
                        break;

                    case '8':
                        second = "H";
                        break;

                    case '7':
                        second = "G";
                        break;

                    case '6':
                        second = "F";
                        break;

                    case '5':
                        second = "E";
                        break;

                    case '4':
                        second = "D";
                        break;

                    case '3':
                        second = "C";
                        break;

                    case '2':
                        second = "B";
                        break;

                    case '1':
                        second = "A";
                        break;
                }

                third = second;

                // Example: bytes 1A 23 45 67 give "1A234567". Digit 1 becomes A, digits 2 to 3
                // give "A2", and digits 4 to 8, "34567" read as hex, give 214375, so the result is
                // "A2A214375".
                last = addressstring[1].ToString() + addressstring[2].ToString();

                decimalValue = (Int32)new System.ComponentModel.Int32Converter().ConvertFromString(string.Concat("0X", addressstring[3], addressstring[4], addressstring[5], addressstring[6], addressstring[7]));
                result = string.Concat(last, third, decimalValue);
            }
            catch
            {
                result = string.Empty;
            }

            return result;
        }

        /// <summary>
        /// Looks up the dotted model string built by the info handler; unknown strings give an
        /// empty string, and several keys share one name, e.g. every 1.10.x and 3.10.x listed gives
        /// Handheld.
        /// </summary>
        string GetModelWiseHardwareType(string model)
        {
            switch (model)
            {
                case "1.1.1":
                    return "PH/ORP";
                case "1.1.2":
                    return "PH";
                case "1.1.3":
                    return "ammonium";
                case "1.1.4":
                    return "Potasium";
                case "1.1.5":
                    return "Nitrate";
                case "1.1.6":
                    return "Chloride";
                case "1.1.7":
                    return "PH/ORP";
                case "1.1.8":
                    return "PH";
                case "1.1.9":
                    return "PH/ORP";
                case "1.1.10":
                    return "PH";
                case "1.1.11":
                    return "PH/ORP";
                case "1.1.12":
                    return "PH";
                case "1.2.1":
                    return "Optical DO";
                case "1.3.1":
                    return "Conductivity";
                case "1.3.2":
                    return "Wet Cal Cond & Temp";
                case "1.3.3":
                    return "High accuracy Cond & Temp";
                case "1.3.4":
                    return "Wiped Conductivity";
                case "1.3.65535":
                    return "Mfg tester for Cond for CT probe";
                case "1.4.1":
                    return "Turbidity";
                case "1.5.1":
                    return "EXO Sonde 1";
                case "1.5.2":
                    return "EXO Sonde 2";
                case "1.5.3":
                    return "EXO Sonde 3";
                case "1.5.4":
                    return "EXO Sonde 1.5";

                case "1.6.1":
                    return "TAL-PC";

                case "1.6.2":
                    return "TAL-PE";

                case "1.7.1":
                    return "Depth, Non-Vented, 0-250m";

                case "1.7.2":
                    return "Depth, Non-Vented, 0-100m";

                case "1.7.3":
                    return "Depth, Non-Vented, 0-10m";

                case "1.7.4":
                    return "Depth, Vented,  0-10m";

                case "1.8.1":
                    return "Wiper";

                case "1.9.1":
                    return "SOA";

                case "1.10.1":
                    return "Handheld";

                case "1.10.2":
                    return "Handheld";

                case "1.10.3":
                    return "Handheld";
                case "1.11.1":
                    return "fDOM";

                case "1.12.1":
                    return "METAL";

                case "1.14.1":
                    return "TEST";
                case "1.14.2":
                    return "TEST HACT";
                case "1.14.3":
                    return "Phloptode";

                case "1.15.1":
                    return "Deep UV";
                case "1.15.2":
                    return "Deep UV";
                case "1.16.1":
                    return "SOA/DCP 2";
                case "1.16.2":
                    return "SOA/DCP 2";
                case "1.17.1":
                    return "EXOGO";
                case "1.18.1":
                    return "PAR";

                case "1.19.1":
                    return "Tryptophan";

                case "1.20.1":
                    return "Optical Nox";

                case "2.1.1":
                    return "VF";

                case "3.1.1":
                    return "ODO/CT";

                case "3.1.2":
                    return "ODO/T";

                case "3.2.1":
                    return "TURB/T";
                case "3.5.1":
                    return "Bulkhead";

                case "3.5.4":
                    return "Bulkhead";

                case "3.10.1":
                    return "Handheld";

                case "3.10.2":
                    return "Handheld";

                case "3.10.3":
                    return "Handheld";
                case "3.10.4":
                    return "Handheld";
                case "3.10.5":
                    return "Handheld";
                case "3.10.6":
                    return "Handheld";

                case "65100.14.0":
                    return "ProDOO";
                default:
                    return string.Empty;
            }
        }
        #endregion
    }
}
