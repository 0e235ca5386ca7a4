/*
 * Reads calibration state from a network of sensors and keeps a cached copy of it.
 * GetCalibrationDetails and GetQcScore work in the same way. They build get commands for each
 * sensor and measurement code and run them through CommandExecutor. The responses become device
 * detail models with parameter names, QC scores and, for GetCalibrationDetails, root units and
 * last calibration dates. The finished list is copied by FillModel into the exoNework field, which
 * later answers repeat requests, lookups, sonde checks and in-place updates after a factory reset.
 * CanCalibrate must run before GetNoOfCalibrationPoint, because it creates the calibrationExecutor
 * that GetNoOfCalibrationPoint uses.
 */
using VelvoLio.CalibrationEngine.Utility;
using VelvoLio.CalibrationInterface;
using VelvoLio.Common;
using VelvoLio.Controller;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models;
using VelvoLio.Models.Domain.Enums;
using VelvoLio.Models.PresentationModels;
using VelvoLio.Models.ResponseModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelvoLio.CalibrationEngine.Models;

namespace VelvoLio.CalibrationEngine
{
    /// <summary>
    /// Callers are meant to share one object through Instance so that they share the exoNework
    /// cache; the public constructor still allows separate objects, each with its own empty cache.
    /// </summary>
    public class CalibrationManager
    {
        /// <summary>
        /// Created once per manager and reused for every factory reset, with the shared
        /// communication controller and a null second argument.
        /// </summary>
        private FactoryResetManager factoryResetManager = new FactoryResetManager(CommunicationController.Instance, null);

        /// <summary>
        /// Stays null until CanCalibrate runs; each CanCalibrate call replaces it with a new
        /// executor bound to the network list passed there.
        /// </summary>
        private CalibrationExecutor calibrationExecutor;

        /// <summary>
        /// Holds CalibrationManager instance
        /// </summary>
        private static CalibrationManager instance;

        /// <summary>
        /// Holds the cached Exo network
        /// </summary>
        private IList<IDeviceDetail> exoNework;

        public CalibrationManager()
        {
        }

        /// <summary>
        /// Static constructor
        /// </summary>
        static CalibrationManager()
        {
        }

        /// <summary>
        /// Gets the CalibrationManager instance
        /// </summary>
        public static CalibrationManager Instance
        {
            get
            {
                // Creates the manager on first access and returns that same object on every later
                // access.
                if (instance == null)
                {
                    instance = new CalibrationManager();
                }

                return instance;
            }
        }

        /// <summary>
        /// Gets the calibration Details of the given parameters
        /// </summary>
        /// <param name="addressDataParamListModels">Sensor List</param>
        /// <returns>ExecutionResult with device Detail as result</returns>
        public async Task<ExecutionResult> GetCalibrationDetails(IList<AddressDataParamListModel> addressDataParamListModels)
        {
            ExecutionResult executionResult = new ExecutionResult();
            if (addressDataParamListModels == null)
            {
                // A null input returns this new result without a Value and without setting
                // ExecutionStatus.
                return executionResult;
            }

            // The cache is reused only when every incoming serial number is already cached and
            // every model has CompositeModelInfo. Example: with A and B cached, input A or A,B
            // reuses the cache and returns both A and B, while input A,C finds C missing and reads
            // the devices again. A copy is returned, so callers get new objects rather than the
            // cached ones.
            if (!this.IsExoNetworkChanged(addressDataParamListModels, exoNework) && !IsHardwaretypeNull(addressDataParamListModels))
            {
                var modeifiedList = FillModel(exoNework);
                executionResult.Value = modeifiedList;
                executionResult.ExecutionStatus = true;
                return executionResult;
            }

            // The two lists stay parallel: every sensor and code gets one QC command and one
            // calibration-date command with the same address and code, so each response can later
            // be matched back by address and code.
            List<ICommandInfo> qcCommands = new List<ICommandInfo>();
            List<ICommandInfo> lastCalibrationDateCommands = new List<ICommandInfo>();

            foreach (AddressDataParamListModel addressDataParamListModel in addressDataParamListModels)
            {
                // Hardware types with no case in GetCalibrationParameters get an empty list and
                // add no commands, though the sensor still appears in the result.
                IList<byte[]> calibrationParameters = GetCalibrationParameters(addressDataParamListModel.GetHardwareType());
                if (calibrationParameters != null && calibrationParameters.Any())
                {
                    foreach (byte[] deviceMeasurement in calibrationParameters)
                    {
                        ICommandInfo commandInfo1 = new CommandInfo();
                        commandInfo1.DestinationAddress = addressDataParamListModel.Address;
                        commandInfo1.DeviceMeasurement = deviceMeasurement;
                        commandInfo1.Variable = Constants.QCScore;
                        qcCommands.Add(commandInfo1);

                        ICommandInfo commandInfo2 = new CommandInfo();
                        commandInfo2.DestinationAddress = addressDataParamListModel.Address;
                        commandInfo2.DeviceMeasurement = deviceMeasurement;
                        commandInfo2.Variable = Constants.CalibrationDateTime;
                        lastCalibrationDateCommands.Add(commandInfo2);
                    }
                }
            }

            CommandExecutor commandExecutor = new CommandExecutor(qcCommands);
            // The QC batch is awaited to completion before the calibration-date batch is sent, so
            // the two batches never run at the same time.
            IList<GenericDataModel> qcResponse = await commandExecutor.ExecuteGetAsync();

            CommandExecutor commandExecutor2 = new CommandExecutor(lastCalibrationDateCommands);
            IList<GenericDataModel> lastCalibDateResponse = await commandExecutor2.ExecuteGetAsync();

            IList<int> paramCodes;
            // Sensors are built from the QC responses only, so a parameter appears only if its QC
            // command got a response; paramCodes collects the decoded codes for UpdateRootUnit.
            IList<IDeviceDetail> deviceDetailList = this.FillDeviceDetailModel(addressDataParamListModels, qcResponse, out paramCodes);
            // Root units need paramCodes from the step above. QC values are applied last, which
            // makes the device-level QC score come from the filled parameter scores.
            this.UpdateRootUnit(deviceDetailList, paramCodes);
            this.UpdateLastCalibDate(deviceDetailList, lastCalibDateResponse);
            this.UpdateQCValue(deviceDetailList, qcResponse);
            
            executionResult.Value = deviceDetailList;

            // The cache is a copy, so changes callers make to the returned objects do not reach
            // the cached details, and later cache updates do not reach them either.
            exoNework = FillModel(deviceDetailList);

            // Success needs one response per command in both batches. Example: 3 sensors with 2
            // codes each send 6 QC and 6 date commands; 5 QC responses leave the status false, but
            // Value still holds the partial list.
            if (qcResponse.Count == qcCommands.Count && lastCalibrationDateCommands.Count == lastCalibDateResponse.Count)
            {
                executionResult.ExecutionStatus = true;
            }

            this.LogMessage("Executoin result " + executionResult.ExecutionStatus.ToString());
            this.LogMessage("Sesnor count " + deviceDetailList.Count.ToString());
            return executionResult;
        }

        /// <summary>
        /// Gets the Qc Score
        /// </summary>
        /// <param name="addressDataParamListModels">The List of all Sensors in the Exo network</param>
        /// <returns>Sensor detail with Qc Score</returns>
        public async Task<IList<IDeviceDetail>> GetQcScore(IList<AddressDataParamListModel> addressDataParamListModels)
        {
            // Unlike GetCalibrationDetails, a null input returns null here. A non-null input
            // always reads the devices again and never uses the cache.
            if (addressDataParamListModels == null)
            {
                return null;
            }

            // Only QC commands are sent. Parameters in this result carry names and QC scores, but
            // no root unit or last calibration date read from the device.
            List<ICommandInfo> qcCommands = new List<ICommandInfo>();
            foreach (AddressDataParamListModel addressDataParamListModel in addressDataParamListModels)
            {
                var calibrationParameters = GetCalibrationParameters(addressDataParamListModel.GetHardwareType());
                if (calibrationParameters != null && calibrationParameters.Any())
                {
                    foreach (byte[] deviceMeasurement in calibrationParameters)
                    {
                        ICommandInfo commandInfo = new CommandInfo();
                        commandInfo.DestinationAddress = addressDataParamListModel.Address;
                        commandInfo.DeviceMeasurement = deviceMeasurement;
                        commandInfo.Variable = Constants.QCScore;
                        qcCommands.Add(commandInfo);
                    }
                }
            }

            CommandExecutor commandExecutor = new CommandExecutor(qcCommands);
            IList<GenericDataModel> qcResponse = await commandExecutor.ExecuteGetAsync();
            IList<int> paramCodes;
            IList<IDeviceDetail> deviceDetailList = this.FillDeviceDetailModel(addressDataParamListModels, qcResponse, out paramCodes);
            this.UpdateQCValue(deviceDetailList, qcResponse);

            // Replaces the whole cache with this QC-only result.
            exoNework = FillModel(deviceDetailList);
            return deviceDetailList;
        }

        /// <summary>
        /// Gets the cache DetailDeviceDetail
        /// </summary>
        /// <param name="deviceDetail">The device detail to be searched</param>
        /// <returns>IDevice Detail</returns>
        public IDeviceDetail GetLatestDeviceDetail(IDeviceDetail deviceDetail)
        {
            // A null argument returns null without touching the cache.
            if (deviceDetail == null)
            {
                return null;
            }
            
            // Returns the cached object itself, not a copy, so a caller that changes it changes
            // the cache. First throws InvalidOperationException when no cached sensor has the same
            // serial number and hardware type.
            return exoNework.First(a => a.SerialNumber == deviceDetail.SerialNumber && a.HardwareType == deviceDetail.HardwareType);
        }

        public void ExecuteAveragingMode(IList<IDeviceDetail> deviceDetails)
        {
        }

        /// <summary>
        /// Save Calibration Record
        /// </summary>
        /// <param name="calibrationRecord">Calibration Record</param>
        public async Task<bool> SaveCalibrationRecord(ICalibrationRecord calibrationRecord)
        {
            // A null record fails at once, before any work is queued.
            if (calibrationRecord == null)
            {
                throw new System.ArgumentNullException("Calibration Record is null");
            }

            bool isCalibrationSaved = false;

            // The report manager saves synchronously, so the work runs on the thread pool. The
            // flag is set inside the closure and is read only after the await, so the returned
            // value is the save's result.
            await Task.Run(() =>
            {
                CalibrationReportManager calibrationReportManager = new CalibrationReportManager();
                isCalibrationSaved = calibrationReportManager.SaveCalibrationRecord(calibrationRecord);
            });

            return isCalibrationSaved;
        }

        /// <summary>
        /// Checks whether calibration can be started
        /// </summary>
        /// <param name="exoNetwork">The device detail</param>
        /// <returns>boolean true if calibration can be started</returns>
        public async Task<bool> CanCalibrate(IList<IDeviceDetail> exoNetwork)
        {
            // Each call builds a new executor over the given network and stores it for
            // GetNoOfCalibrationPoint; the check itself is run with two null arguments.
            calibrationExecutor = new CalibrationExecutor(CommunicationController.Instance, new CommandExecutor(), exoNetwork);
            return await calibrationExecutor.CanCalibrate(null, null);
        }

        /// <summary>
        /// Factory Reset
        /// </summary>
        /// <param name="deviceDetail">Sensor Detail</param>
        /// <param name="deviceParameter">Sensor Parameter</param>
        /// <returns>bool</returns>
        public async Task<ExecutionResult> FactoryReset(IDeviceDetail deviceDetail, IDeviceParameter deviceParameter)
        {
            var result = await factoryResetManager.FactoryReset(deviceDetail, deviceParameter);

            // The cache is refreshed only when the reset reports success. The caller gets the
            // reset's own result whether or not that refresh finds the sensor.
            if (result.ExecutionStatus)
            {
                await this.UpdateAfterFactoryReset(deviceDetail);
            }

            return result;
        }

        /// <summary>
        /// Gets the Deployment Status
        /// </summary>
        /// <param name="sondeAddress">The Sonde Address</param>
        /// <returns>SondeDeploymentStatus</returns>
        public async Task<SondeDeploymentStatus> GetSondeDeploymentStatus(byte[] sondeAddress)
        {
            // Does not consult the cache; each call builds a new helper with a new command
            // executor.
            CalibrationHelper calibrationHelper = new CalibrationHelper(new CommandExecutor());
            return await calibrationHelper.GetDeploymentStatus(sondeAddress);
        }

        /// <summary>
        /// Stop the current deployment
        /// </summary>
        /// <param name="sondeAddress">Sonde Address</param>
        /// <returns>bool</returns>
        public async Task<bool> StopDeployment(byte[] sondeAddress)
        {
            // Returns false without sending anything until a network has been read into the cache.
            // The address itself is not checked against the cache.
            if (this.exoNework == null)
            {
                return false;
            }

            CalibrationHelper calibrationHelper = new CalibrationHelper(new CommandExecutor());
            return await calibrationHelper.StopDeployment(sondeAddress);
        }

        /// <summary>
        /// Checks whether sonde is available in the network
        /// </summary>
        /// <param name="sondeAddress">Sonde Address</param>
        /// <returns>bool</returns>
        public bool IsSondeAvailable(out byte[] sondeAddress)
        {
            // Assigned first so that every return path, including the early false, leaves the out
            // value set.
            sondeAddress = null;
            if (this.exoNework == null)
            {
                return false;
            }

            return AddressUtility.IsSondeAvailableInExoNetwork(this.exoNework, out sondeAddress);
        }

        /// <summary>
        /// Checks whether calibration can be started
        /// </summary>
        /// <param name="deviceDetail">Sensor Detail</param>
        /// <param name="deviceParameter">Sensor Parameters</param>
        /// <returns>Returns reasons why calibration cannot be started</returns>
        public IList<string> CanStartCalibration(IDeviceDetail deviceDetail, IDeviceParameter deviceParameter)
        {
            return null;
        }

        /// <summary>
        /// Gets the no of calibration point
        /// </summary>
        /// <param name="deviceParameter">Device Parameter</param>
        /// <returns>No of Calibration point</returns>
        public async Task<int?> GetNoOfCalibrationPoint(IDeviceParameter deviceParameter)
        {
            // Needs CanCalibrate to have run first; before that calibrationExecutor is null and
            // this line throws NullReferenceException.
            return await this.calibrationExecutor.GetNoOfCalibrationPoint(deviceParameter);
        }

        /// <summary>
        /// Maps a hardware type to the two-byte measurement codes that are queried for QC score and
        /// calibration date. FillDeviceDetailModel and UpdateRootUnit decode these codes big-endian
        /// to match ParameterCode. The list starts empty and every case assigns a new list, so this
        /// method never returns null; unlisted types return an empty list.
        /// </summary>
        private IList<byte[]> GetCalibrationParameters(VelvoLio.Models.Domain.Common.HardwareType deviceType)
        {
            this.LogMessage(deviceType.ToString());
            IList<byte[]> calibrationParameters = new List<byte[]>();
            switch (deviceType)
            {
                // 5100
                case VelvoLio.Models.Domain.Common.HardwareType.Tds5100:
                    calibrationParameters = new List<byte[]>() { new byte[] { 0x00, 0x03 }, new byte[] { 0x00, 0x06 } };
                    break;

                // PH/ORP 60
                case VelvoLio.Models.Domain.Common.HardwareType.PH_ORP_60:
                    // PH_ORP_60 and PH_ORP_100 query the same four codes.
                    calibrationParameters = new List<byte[]>() { new byte[] { 0x00, 0x12 }, new byte[] { 0x00, 0x18 }, new byte[] { 0x00, 0x13 }, new byte[] { 0x00, 0x50 } };
                    break;

                // PH/ORP 100
                case VelvoLio.Models.Domain.Common.HardwareType.PH_ORP_100:
                    calibrationParameters = new List<byte[]>() { new byte[] { 0x00, 0x12 }, new byte[] { 0x00, 0x18 }, new byte[] { 0x00, 0x13 }, new byte[] { 0x00, 0x50 } };
                    break;

                // ODO 6X Optical
                case VelvoLio.Models.Domain.Common.HardwareType.ODO:
                    calibrationParameters = new List<byte[]>() { new byte[] { 0x00, 0x37 }, new byte[] { 0x00, 0x2E } };
                    break;

                // ODO**4X Galvanic**
                // ODO**4X Optical**
                case VelvoLio.Models.Domain.Common.HardwareType.PvO:
                    calibrationParameters = new List<byte[]>() { new byte[] { 0x00, 0x09 }, new byte[] { 0x00, 0x0A }, new byte[] { 0x00, 0x4F } };
                    break;

                // 5240
                case VelvoLio.Models.Domain.Common.HardwareType.C:
                    calibrationParameters = new List<byte[]>() { new byte[] { 0x00, 0x03 } };
                    break;

                // 5239
                case VelvoLio.Models.Domain.Common.HardwareType.Ph:
                    calibrationParameters = new List<byte[]>() { new byte[] { 0x00, 0x44 } };
                    break;

                // 5291
                case VelvoLio.Models.Domain.Common.HardwareType.ORP_STAINLESS:
                    calibrationParameters = new List<byte[]>() { new byte[] { 0x00, 0x4A } };
                    break;

                // 5339
                case VelvoLio.Models.Domain.Common.HardwareType.Nh4:
                    calibrationParameters = new List<byte[]>() { new byte[] { 0x00, 0x4D } };
                    break;

                // VC** 5860**
                // VC** 5865**
                case VelvoLio.Models.Domain.Common.HardwareType.Vcsa:
                    calibrationParameters = new List<byte[]>() { new byte[] { 0x00, 0x1F }, new byte[] { 0x00, 0x1A }, new byte[] { 0x00, 0x21 }, new byte[] { 0x00, 0x3A } };
                    break;

                // VC** 5861**
                // VC** 5866**
                case VelvoLio.Models.Domain.Common.HardwareType.VCSA:
                    // Shares its first two codes with Vcsa and differs in the last two.
                    calibrationParameters = new List<byte[]>() { new byte[] { 0x00, 0x1F }, new byte[] { 0x00, 0x1A }, new byte[] { 0x00, 0x20 }, new byte[] { 0x00, 0x3B } };
                    break;

                case VelvoLio.Models.Domain.Common.HardwareType.NO3:
                    calibrationParameters = new List<byte[]>() { new byte[] { 0x00, 0x10 } };
                    break;

                case VelvoLio.Models.Domain.Common.HardwareType.Cl:
                    calibrationParameters = new List<byte[]>() { new byte[] { 0x00, 0x15 } };
                    break;

                case VelvoLio.Models.Domain.Common.HardwareType.Depth:
                    calibrationParameters = new List<byte[]>() { new byte[] { 0x00, 0x27 } };
                    break;

                // These four types fall through to one shared single-code list.
                case VelvoLio.Models.Domain.Common.HardwareType.TURB:
                case VelvoLio.Models.Domain.Common.HardwareType.TSS:
                case VelvoLio.Models.Domain.Common.HardwareType.TAL_PC:
                case VelvoLio.Models.Domain.Common.HardwareType.TAL_PE:
                    calibrationParameters = new List<byte[]>() { new byte[] { 0x00, 0x24 } };
                    break;
            }

            this.LogMessage("Count " + calibrationParameters?.Count());
            return calibrationParameters;
        }

        /// <summary>
        /// Builds one device detail per input sensor from the responses addressed to that sensor. A
        /// sensor with no responses still appears, with CalibratableParameters left unset.
        /// paramCodes gets one entry per response, so codes repeat when sensors share them: two
        /// Tds5100 sensors add four entries.
        /// </summary>
        private IList<IDeviceDetail> FillDeviceDetailModel(IList<AddressDataParamListModel> addressDataParamList, IList<GenericDataModel> commandResults, out IList<int> paramCodes)
        {
            paramCodes = new List<int>();
            IList<ParameterInfo> allparamInfo = DBController.Instance.GetAllParametersInfo();
            List<IDeviceDetail> deviceDetailList = new List<IDeviceDetail>();
            foreach (AddressDataParamListModel item in addressDataParamList)
            {
                List<GenericDataModel> commandResult = commandResults.Where(a => a.RequestPacket.DestinationAddress.IsEqual(item.Address)).ToList<GenericDataModel>();
                List<IDeviceParameter> calibParameters = new List<IDeviceParameter>();
                foreach (GenericDataModel calibParameter in commandResult)
                {
                    // First throws if a decoded code has no row in the all-parameters table, so
                    // every queried code must exist in the database.
                    string paramName = allparamInfo.First(a => a.ParameterCode == calibParameter.RequestPacket.DeviceMeasurement.ToShortFromBigEndian()).ParamterName;
                    calibParameters.Add(new DeviceParameter() { DeviceMeasurement = calibParameter.RequestPacket.DeviceMeasurement, Name = paramName });
                    paramCodes.Add(calibParameter.RequestPacket.DeviceMeasurement.ToShortFromBigEndian());
                }

                deviceDetailList.Add(this.FillDeviceDetail(item, calibParameters));
            }

            return deviceDetailList;
        }

        private void UpdateLastCalibDate(IList<IDeviceDetail> deviceDetailList, IList<GenericDataModel> lastCalibDateResponse)
        {
            foreach (IDeviceDetail deviceDetail in deviceDetailList)
            {
                if (deviceDetail.CalibratableParameters != null)
                {
                    foreach (IDeviceParameter parameter in deviceDetail.CalibratableParameters)
                    {
                        // A date response is matched on both measurement code and sensor address,
                        // because the same code can be queried on several sensors.
                        GenericDataModel lastCalibDataModel = lastCalibDateResponse.FirstOrDefault(a => a.RequestPacket.DeviceMeasurement.IsEqual(parameter.DeviceMeasurement) && a.RequestPacket.DestinationAddress.IsEqual(deviceDetail.YSIPAddress));
                        if (lastCalibDataModel != null)
                        {
                            // The response text is parsed with DateTime.Parse. Parameters with no
                            // matching response keep their earlier date.
                            parameter.LastCalibrationDate = DateTime.Parse(lastCalibDataModel.Response.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the dates into the cached entry found by serial number, not into the passed-in
        /// object. First throws if that serial number is not cached.
        /// </summary>
        private void UpdateLastCalibDateAfterFactoryReset(IDeviceDetail deviceDetail, IList<GenericDataModel> lastCalibDateResponse)
        {
            if (deviceDetail == null || lastCalibDateResponse == null)
            {
                return;
            }

            foreach (var parameter in exoNework.First(a => a.SerialNumber == deviceDetail.SerialNumber).CalibratableParameters)
            {
                GenericDataModel lastCalibDataModel = lastCalibDateResponse.FirstOrDefault(a => a.RequestPacket.DeviceMeasurement.IsEqual(parameter.DeviceMeasurement) && a.RequestPacket.DestinationAddress.IsEqual(deviceDetail.YSIPAddress));
                if (lastCalibDataModel != null)
                {
                    parameter.LastCalibrationDate = DateTime.Parse(lastCalibDataModel.Response.ToString());
                }
            }
        }

        private void UpdateRootUnit(IList<IDeviceDetail> deviceDetailList, IList<int> paramCodes)
        {
            // Loads parameter info only for the codes collected while building the details, so
            // every cached parameter code must be in that set.
            IList<ParameterInfo> parameterInfoList = DBController.Instance.GetParametersInfo(paramCodes);
            foreach (IDeviceDetail deviceDetail in deviceDetailList)
            {
                if (deviceDetail.CalibratableParameters != null)
                {
                    foreach (IDeviceParameter parameter in deviceDetail.CalibratableParameters)
                    {
                        // First throws if a parameter's code has no row in the loaded info.
                        parameter.RootUnit = parameterInfoList.First(a => a.ParameterCode == parameter.DeviceMeasurement.ToShortFromBigEndian()).PrimaryUnit;
                    }
                }
            }
        }

        /// <summary>
        /// Applies QC responses, matched by code and address, to each parameter. It then recomputes
        /// the device score from all parameter scores, including those of parameters that got no
        /// response.
        /// </summary>
        private void UpdateQCValue(IList<IDeviceDetail> deviceDetailList, IList<GenericDataModel> qcResponse)
        {
            if (deviceDetailList == null || qcResponse == null)
            {
                return;
            }

            foreach (IDeviceDetail deviceDetail in deviceDetailList)
            {
                if (deviceDetail.CalibratableParameters != null)
                {
                    foreach (IDeviceParameter parameter in deviceDetail.CalibratableParameters)
                    {
                        GenericDataModel qcDataModel = qcResponse.FirstOrDefault(a => a.RequestPacket.DeviceMeasurement.IsEqual(parameter.DeviceMeasurement) && a.RequestPacket.DestinationAddress.IsEqual(deviceDetail.YSIPAddress));
                        if (qcDataModel != null)
                        {
                            parameter.QCScore = (QCValue)(qcDataModel.Response as QCModel).QCScore;
                        }
                    }

                    deviceDetail.QCScore = QCScoreUtility.GetDeviceQCScore(deviceDetail.CalibratableParameters.Select(a => a.QCScore));
                }
            }
        }

        /// <summary>
        /// Same matching as UpdateQCValue, but the target is the cached entry found by serial
        /// number; First throws if the serial number is not cached.
        /// </summary>
        private void UpdateQCValueAfterFactoryReset(IDeviceDetail deviceDetail, IList<GenericDataModel> qcResponse)
        {
            if (deviceDetail == null || qcResponse == null)
            {
                return;
            }

            IDeviceDetail allDeviceDetails = exoNework.First(a => a.SerialNumber == deviceDetail.SerialNumber);
            foreach (IDeviceParameter parameter in allDeviceDetails.CalibratableParameters)
            {
                GenericDataModel qcDataModel = qcResponse.FirstOrDefault(a => a.RequestPacket.DeviceMeasurement.IsEqual(parameter.DeviceMeasurement) && a.RequestPacket.DestinationAddress.IsEqual(deviceDetail.YSIPAddress));
                if (qcDataModel != null)
                {
                    parameter.QCScore = (QCValue)(qcDataModel.Response as QCModel).QCScore;
                }
            }

            // The device score is recomputed over every cached parameter, not only those refreshed
            // by this reset.
            allDeviceDetails.QCScore = QCScoreUtility.GetDeviceQCScore(allDeviceDetails.CalibratableParameters.Select(a => a.QCScore));
        }

        /// <summary>
        /// Each code in ListCode becomes a two-byte array with a zero high byte: code 10 gives
        /// {0x00, 0x0A}. Convert.ToByte throws OverflowException for codes outside 0 to 255.
        /// </summary>
        private DeviceDetail FillDeviceDetail(AddressDataParamListModel paramModel, List<IDeviceParameter> deviceParameters)
        {
            List<byte[]> parameters = new List<byte[]>();
            foreach (int code in paramModel.ListCode)
            {
                parameters.Add(new byte[] { 0x00, Convert.ToByte(code) });
            }

            DeviceDetail deviceDetail = new DeviceDetail()
            {
                DeviceType = paramModel.GetHardwareType(),
                PortNumber = paramModel.Port.ToString(),
                SerialNumber = paramModel.SerialNumber,
                YSIPAddress = paramModel.Address,
                Name = paramModel.GetHardwareType().ToString(),
                FirmwareVersion = paramModel.FirmwareVersion,
                HardwareType = paramModel.GetHardwareType(),
                Parameters = parameters,
            };

            // With no parameters, both CalibratableParameters and QCScore stay unset.
            if (deviceParameters != null && deviceParameters.Any())
            {
                deviceDetail.CalibratableParameters = deviceParameters;
                // Computed here from parameters whose QC scores have not been set yet. Both
                // callers then run UpdateQCValue, which recomputes it.
                deviceDetail.QCScore = QCScoreUtility.GetDeviceQCScore(deviceParameters.Select(a => a.QCScore));
            }

            return deviceDetail;
        }

        /// <summary>
        /// Checks whether Exo Network is Changed
        /// </summary>
        /// <param name="addressDataParamListModels">Address Data Parameter List</param>
        /// <param name="exoNework">Exo Network</param>
        /// <returns>bool</returns>
        private bool IsExoNetworkChanged(
            IList<AddressDataParamListModel> addressDataParamListModels,
            IList<IDeviceDetail> exoNework)
        {
            if (addressDataParamListModels == null)
            {
                throw new System.ArgumentNullException("input addressDataParamListModels is null");
            }

            // No cache yet counts as a change, so the first call always reads the devices.
            if (exoNework == null)
            {
                return true;
            }

            // Only incoming serial numbers are checked against the cache; extra cached sensors do
            // not count as a change.
            foreach (var temp in addressDataParamListModels)
            {
                if (exoNework.FirstOrDefault(a => a.SerialNumber == temp.SerialNumber) == null)
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Checks whether Hardware type is Null
        /// </summary>
        /// <param name="addressDataParamListModels">Address Data Parameter List</param>
        /// <returns>bool</returns>
        private bool IsHardwaretypeNull(IList<AddressDataParamListModel> addressDataParamListModels)
        {
            if (addressDataParamListModels == null)
            {
                throw new System.ArgumentNullException("input addressDataParamListModels is null");
            }

            // One model without CompositeModelInfo is enough to force a fresh read in
            // GetCalibrationDetails.
            return addressDataParamListModels.Any(a => a.CompositeModelInfo == null);
        }

        /// <summary>
        /// Fill the model
        /// </summary>
        /// <param name="details">List of Device Details</param>
        /// <returns> List Of Device Details</returns>
        private IList<IDeviceDetail> FillModel(IList<IDeviceDetail> details)
        {
            List<IDeviceDetail> deviceDetails = new List<IDeviceDetail>();
            if (details == null)
            {
                // A null input gives null, and this is what makes the cache null after an empty
                // read.
                return null; 
            }

            foreach (IDeviceDetail detail in details)
            {
                IList<IDeviceParameter> deviceParameter = null;
                if (detail.CalibratableParameters != null)
                {
                    // The parameters are copied into new objects, but the DeviceMeasurement arrays
                    // are shared by reference. A null parameter list stays null in the copy.
                    deviceParameter = new List<IDeviceParameter>();
                    foreach (IDeviceParameter calParam in detail.CalibratableParameters)
                    {
                        deviceParameter.Add(
                            new DeviceParameter()
                            {
                                DeviceMeasurement = calParam.DeviceMeasurement,
                                LastCalibrationDate = calParam.LastCalibrationDate,
                                Name = calParam.Name,
                                QCScore = calParam.QCScore,
                                RootUnit = calParam.RootUnit,
                            });
                    }
                }

                deviceDetails.Add(
                    new DeviceDetail()
                {
                    CalibratableParameters = deviceParameter,
                    DeviceType = detail.DeviceType,
                    Name = detail.Name,
                    PortNumber = detail.PortNumber,
                    QCScore = detail.QCScore,
                    SerialNumber = detail.SerialNumber,
                    YSIPAddress = detail.YSIPAddress,
                    FirmwareVersion = detail.FirmwareVersion,
                    HardwareType = detail.HardwareType,
                    Parameters = detail.Parameters
                });

            }

            return deviceDetails;
        }

        /// <summary>
        /// Updates the cache after factory reset
        /// </summary>
        /// <param name="deviceDetail">The device detail</param>
        /// <returns>task</returns>
        private async Task UpdateAfterFactoryReset(IDeviceDetail deviceDetail)
        {
            // Only the passed-in detail's own parameter list decides which codes are queried; the
            // results are written into the matching cached entry.
            if (deviceDetail == null)
            {
                return;
            }

            await Task.Run(async () =>
            {
            List<ICommandInfo> qcCommands = new List<ICommandInfo>();
            List<ICommandInfo> lastCalibrationDateCommands = new List<ICommandInfo>();
           
                if (deviceDetail.CalibratableParameters == null)
                {
                    // This return ends only the queued task, so a detail without calibratable
                    // parameters sends no commands and changes nothing.
                    return;
                }

                foreach (IDeviceParameter deviceParameter in deviceDetail.CalibratableParameters)
                {
                    ICommandInfo qcCommandInfo = new CommandInfo();
                    qcCommandInfo.DestinationAddress = deviceDetail.YSIPAddress;
                    qcCommandInfo.DeviceMeasurement = deviceParameter.DeviceMeasurement;
                    qcCommandInfo.Variable = Constants.QCScore;

                    ICommandInfo lastCalibrationDateCommandInfo = new CommandInfo();
                    lastCalibrationDateCommandInfo.DestinationAddress = deviceDetail.YSIPAddress;
                    lastCalibrationDateCommandInfo.DeviceMeasurement = deviceParameter.DeviceMeasurement;
                    lastCalibrationDateCommandInfo.Variable = Constants.CalibrationDateTime;

                    qcCommands.Add(qcCommandInfo);
                    lastCalibrationDateCommands.Add(lastCalibrationDateCommandInfo);
                }

            CommandExecutor qcCommandExecutor = new CommandExecutor(qcCommands);
            // As in GetCalibrationDetails, the QC batch completes before the date batch is sent.
            IList<GenericDataModel> qcResponse = await qcCommandExecutor.ExecuteGetAsync();

            CommandExecutor lastCalibrationCommandExecutor = new CommandExecutor(lastCalibrationDateCommands);
            IList<GenericDataModel> lastCalibDateResponse = await lastCalibrationCommandExecutor.ExecuteGetAsync();

            // Both updates look up the cached entry by serial number and change it in place, so
            // later GetLatestDeviceDetail calls see the new values.
            this.UpdateLastCalibDateAfterFactoryReset(deviceDetail, lastCalibDateResponse);
            this.UpdateQCValueAfterFactoryReset(deviceDetail, qcResponse);
            });
        }

        /// <summary>
        /// Logs the given message.
        /// </summary>
        /// <param name="message">The message to be logged.</param>
        private void LogMessage(string message)
        {
        }
    }
}
