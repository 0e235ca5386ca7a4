/*
 * Imports logged data files from a device over the shared communication link and turns parsed file
 * sessions into export rows. GetDirectoryNames lists files by requesting variable 242 with a
 * rising index until an entry has an empty name. Download sends the file name with variable 240 to
 * get the size, retrying once. DownloadBytes gets the packet limit through variable 9 and then
 * pulls indexed packets through variable 239, checking each packet's length with IsValidPacket;
 * the file is written through IExport only when the byte total equals the reported size.
 * ConvertBinFileToCsvData matches each record's values against the database parameter lists and
 * adds derived resistivity, density, sigma-T and DO rows. The fileSize field and the
 * IsCancelBinFilesCommand flag carry state into the download loop, so Download must set them
 * before DownloadBytes runs.
 */
using VelvoLio.Common;
using VelvoLio.Controller;
using VelvoLio.Handlers;
using VelvoLio.Interface;
using VelvoLio.Interfaces;
using VelvoLio.Models;
using VelvoLio.Models.AppConstants;
using VelvoLio.Models.BinaryFile;
using VelvoLio.Models.DatabaseModels;
using VelvoLio.Models.Domain.Common;
using VelvoLio.Models.PresentationModels;
using VelvoLio.Models.ResponseModels;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Session = VelvoLio.Models.BinaryFile.Session;
using ParameterInfo = VelvoLio.Models.PresentationModels.ParameterInfo;
using BinaryParameterInfo = VelvoLio.Models.BinaryFile.ParameterInfo;

namespace VelvoLio.Controllers.Functionality
{
    public class ImportDataFromDeviceController
    {
        #region Private Properties
        /// <summary>
        /// Set to true by the directory-name event handler when an entry with an empty file name
        /// marks the end of the listing.
        /// </summary>
        private bool IsDirectoryReadingFinished = false;
        /// <summary>
        /// Holds the bytes from the latest Download; each call replaces it, and it is null when the
        /// packet-size query failed.
        /// </summary>
        private IList<byte> binFileData = new List<byte>();
        /// <summary>
        /// Stays -1 until Download reads the size reply. DownloadBytes passes this field, not its
        /// own size argument, to IsValidPacket, so Download assigns it before calling
        /// DownloadBytes.
        /// </summary>
        private int fileSize = -1;

        /// <summary>
        /// Backing field for Instance; it is created on first access.
        /// </summary>
        private static ImportDataFromDeviceController instance = null;
        private int numberOfDeviceRed = 0;
        private bool isFileRecieved;

        /// <summary>
        /// Only code inside this class can raise this event; the constructor attaches the handler
        /// that collects directory entries into ImportFilesList.
        /// </summary>
        public event EventHandler getDirectoryNameControllerEvent;
        private EventHandler downloadFileControllerEvent;
        /// <summary>
        /// GetFileName returns this value, which is null until it is assigned.
        /// </summary>
        private string filenameToDownload;
        /// <summary>
        /// The directory handler invokes this delegate with null args when it sees the end marker,
        /// without a null check, so it must be assigned before then.
        /// </summary>
        private EventHandler sendDirectoreyNamesVM;
        private int fileSizeToDownload;
        #endregion

        #region Properties
        /// <summary>
        /// The directory handler creates this list lazily and skips entries whose name, date and
        /// time match an existing entry.
        /// </summary>
        public List<FileImportDetailsModel> ImportFilesList { get; set; }
        /// <summary>
        /// Rebuilt for every data record in ConvertBinFileToCsvData; each export row gets its own
        /// copy through ToList.
        /// </summary>
        private List<LiveDataModel> BinFileDataList { get; set; }
        /// <summary>
        /// Read by GetDataToExport; ConvertBinFileToCsvData returns its rows and does not store
        /// them here.
        /// </summary>
        public List<ExportDataModel> SavedDataToExport { get; set; }
        public List<string> DirectoryNamesList { get; set; } = new List<string>();
        /// <summary>
        /// Lazily created shared controller; the constructor is public, so separate instances can
        /// still exist, each with its own state.
        /// </summary>
        public static ImportDataFromDeviceController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ImportDataFromDeviceController();
                }
                return instance;
            }
        }

        /// <summary>
        /// Each instance subscribes its own handler, so the event feeds the ImportFilesList of that
        /// instance only.
        /// </summary>
        public ImportDataFromDeviceController()
        {
            getDirectoryNameControllerEvent += ImportDataFromDeviceController_getDirectoryNameControllerEvent;
        }

        #endregion

        /// <summary>
        /// Checked on every pass of the loops in GetDirectoryNames and DownloadBytes. Download
        /// clears it before fetching, but GetDirectoryNames does not, so a flag left set makes a
        /// listing return an empty list at once.
        /// </summary>
        public bool IsCancelBinFilesCommand { get; set; }

        /// <summary>
        /// A finite value is rounded to the decimal count that UnitConversionUtility picks for the
        /// code, value and unit. A NaN or infinite value gives an empty string for the three
        /// DO-related codes and the float's own string form for any other code. If an exception is
        /// thrown, the method returns whatever value held at that point, which is empty when the
        /// rounding threw.
        /// </summary>
        public string PopulateDisplayValue(float paramValue, int paramCode, string unit)
        {
            string value = string.Empty;
            try
            {
                if (!float.IsNaN(paramValue) && !float.IsInfinity(paramValue))
                {
                    value = Utility.Instance.GetRoundedFloatValue(paramValue, UnitConversionUtility.Instance.GetNumberOfDecimalsPointForSensorParameter(paramCode, paramValue, unit));
                }
                else if (paramCode == (int)ParameterCodes.MGONDO || paramCode == (int)ParameterCodes.CONDDO || paramCode == (int)ParameterCodes.MGLDO)
                {
                    value = string.Empty;
                }
                else
                {
                    value = paramValue.ToString();
                }
                return value;
            }
            catch
            {
                return value;
            }
        }

        /// <summary>
        /// Returns null for a missing or empty list; otherwise returns a new list holding the same
        /// row objects, so adding to or removing from it leaves SavedDataToExport unchanged.
        /// </summary>
        public List<ExportDataModel> GetDataToExport()
        {
            if (SavedDataToExport == null || SavedDataToExport.Count < 1)
            {
                return null;
            }

            return SavedDataToExport.Select(data => data).ToList();
        }

        public string GetFileName()
        {
            if (filenameToDownload == null)
            {
                return null;
            }

            return filenameToDownload;
        }
        #region Private Methods

        /// <summary>
        /// The args are cast directly to GenericDataModel, and Response must be a
        /// FileImportDetailsModel, because the result of the as-cast is dereferenced without a
        /// check. Null args or a null Response are ignored.
        /// </summary>
        private void ImportDataFromDeviceController_getDirectoryNameControllerEvent(object sender, EventArgs e)
        {
            var genericDataModel = (GenericDataModel)e;

            if (genericDataModel == null || genericDataModel.Response == null)
            {
                return;
            }

            FileImportDetailsModel dataModel = genericDataModel.Response as FileImportDetailsModel;

            if (ImportFilesList == null)
            {
                ImportFilesList = new List<FileImportDetailsModel>();
            }

            // An empty file name is the end-of-listing marker. It is not stored; it sets the
            // finished flag and notifies the view model.
            if (string.IsNullOrEmpty(dataModel.FileName))
            {
                IsDirectoryReadingFinished = true;
                sendDirectoreyNamesVM(this, null);
                return;
            }

            // Entries are duplicates only when name, date and time all match, so the same name
            // with a different time is kept as a separate entry.
            if (ImportFilesList.Where(x => x.FileName == (dataModel.FileName) && x.CreatedDate == dataModel.CreatedDate && x.CreateTime == dataModel.CreateTime).FirstOrDefault() == null)
            {
                ImportFilesList.Add(dataModel);
            }
        }

        /// <summary>
        /// Resolves the platform IMessage service through Xamarin DependencyService for every call.
        /// </summary>
        public void ShowToastMessage(string message)
        {
            DependencyService.Get<IMessage>().ShowToastMessage(message);
        }

        /// <summary>
        /// Runs the request loop on the thread pool and returns only the entries it collected; it
        /// does not touch ImportFilesList or raise the directory event.
        /// </summary>
        public async Task<List<FileImportDetailsModel>> GetDirectoryNames(byte[] sondeAddress)
        {
            List<FileImportDetailsModel> binFileList = new List<FileImportDetailsModel>();
            await Task.Run(async () =>
            {
                // The index starts at 1 and goes out big-endian through ToBytesBigEndian; it only
                // advances after a reply with a non-empty name.
                int variableToSendin64 = 1;
                ICommandExecutor executorInstance = new CommandExecutor(CommunicationController.Instance);

                // A null reply leaves the index unchanged, so the same entry is requested again
                // with no retry limit. In that case only a status change away from READY or the
                // cancel flag ends the loop.
                while (true)
                {
                    if (CommunicationController.Instance.CurrentCommunicationStatus != CommunicationStatus.READY || IsCancelBinFilesCommand)
                        break;

                    List<byte> bytesDataToSend = variableToSendin64.ToBytesBigEndian().ToList();

                    var commandInfo = new CommandInfo
                    {
                        Data = bytesDataToSend,
                        DestinationAddress = sondeAddress,
                        DeviceMeasurement = new byte[] { 0x00, 0x01 },
                        Variable = 242
                    };

                    var commandinfo64Response = await executorInstance.ExecuteGetAsync(commandInfo);

                    if (commandinfo64Response != null && commandinfo64Response.Response != null)
                    {
                        FileImportDetailsModel dataModel = commandinfo64Response.Response as FileImportDetailsModel;
                        // An empty name means the device has no more files; that entry is not
                        // added to the result.
                        if (string.IsNullOrEmpty(dataModel.FileName))
                        {
                            break;
                        }

                        variableToSendin64++;
                        binFileList.Add(dataModel);                        
                    }
                }
            });
            return binFileList;
        }

        /// <summary>
        /// Throws ArgumentException for a null or empty name and returns false when the link is not
        /// READY. Otherwise it returns true only after the full file has been saved.
        /// </summary>
        public async Task<bool> Download(string fileName, HardwareType hardwareType, byte[] sondeAddress)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException("Bin file is Empty");
            }

            if (CommunicationController.Instance.CurrentCommunicationStatus != CommunicationStatus.READY)
            {
                return false;
            }

            // Encoding.ASCII turns any non-ASCII character into '?', so the device receives the
            // name with those characters replaced.
            byte[] bytesArrayToSend = System.Text.Encoding.ASCII.GetBytes(fileName);

            ICommandExecutor commandExecutor = new CommandExecutor(CommunicationController.Instance);

            var commandInfo = new CommandInfo
            {
                Data = new List<byte>(bytesArrayToSend),
                DestinationAddress = sondeAddress,
                DeviceMeasurement = new byte[] { 0x00, 0x01 },
                Variable = 240
            };

            // The reply must carry a boxed int. int.MinValue and null count as failure, and the
            // request is retried exactly once before giving up.
            IGenericDataModel fileSizeResponse = await commandExecutor.ExecuteGetAsync(commandInfo);

            if (fileSizeResponse == null || fileSizeResponse.Response == null || (int)fileSizeResponse.Response == int.MinValue)
            {
                fileSizeResponse = await commandExecutor.ExecuteGetAsync(commandInfo);
                if (fileSizeResponse == null || fileSizeResponse.Response == null || (int)fileSizeResponse.Response == int.MinValue)
                {
                    return false;
                }
            }

            binFileData = new List<byte>();

            // Clears any earlier cancel so the packet loop can start; a cancel set during the
            // download still stops it.
            IsCancelBinFilesCommand = false;

            // Assigned before DownloadBytes because IsValidPacket reads this field while checking
            // each packet.
            fileSize = (int)fileSizeResponse.Response;
            binFileData = await DownloadBytes(hardwareType, sondeAddress, fileSize);
            // Null means the packet-size query failed. A byte count that differs from the reported
            // size, for example 768 of 1000, is reported to App Center and gives false. Only an
            // exact match is written to storage.
            if (binFileData != null)
            {
                if (binFileData.Count == fileSize)
                {
                    await SaveBinFile(fileName, binFileData);
                    return true;
                }
                else
                {
                    LogError(fileName, fileSize, binFileData.Count);
                }
            }

            return false;
        }

        /// <summary>
        /// The parameter named actual receives the reported file size and current receives the
        /// downloaded count; both are attached as properties of a handled error.
        /// </summary>
        private void LogError(string binFileName, int actual, int current)
        {
            var exception = new Exception($"Import .Bin file Failure");
            var properties = new Dictionary<string, string>() { { "Downloaded filesize", current + " bytes" }, { "filesize", actual + " bytes" }, { " filename", binFileName } };

            Crashes.TrackError(exception, properties);            
        }

        /// <summary>
        /// Copies the bytes to an array and hands them, with the file name, to the platform IExport
        /// service on a thread-pool thread.
        /// </summary>
        private async Task SaveBinFile(string fileName, IList<byte> bytesData)
        {
            await Task.Run(() =>
            {
                DependencyService.Get<IExport>().WriteFileToDownload (bytesData.ToArray(),fileName);
            });
        }

        /// <summary>
        /// A null session gives an empty list. Otherwise each DataRecord becomes one
        /// ExportDataModel, in record order, built on a thread-pool thread.
        /// </summary>
        public async Task<List<ExportDataModel>> ConvertBinFileToCsvData(Session binSession)
        {
            List<ExportDataModel> savedDataToExport = new List<ExportDataModel>();
            if (binSession == null)
            {
                return savedDataToExport;
            }
            await Task.Run(() =>
            {
                // Both parameter lists are loaded once per conversion and shared by every record
                // and every derived-parameter helper.
                IList<ParametersModel> parameterData = DBController.Instance.GetParameterDetails();
                IList<ParameterInfo> parameterInfo = DBController.Instance.GetAllParametersInfo();

                foreach (DataRecord dataRecord  in binSession.DataRecords)
                {
                    BinFileDataList = new List<LiveDataModel>();

                    foreach (var item in dataRecord.ParametersInfo)
                    {
                        // A value whose code has no ParametersModel row is dropped. A missing
                        // ParameterInfo only leaves PrimaryUnit null.
                        ParametersModel parameterModel = parameterData.FirstOrDefault(a => a.ParameterCode == item.Code);
                        ParameterInfo parametersInfo = parameterInfo.FirstOrDefault(a => a.ParameterCode == item.Code);
                        if (parameterModel != null)
                        {
                            BinFileDataList.Add(new LiveDataModel
                            {
                                ParamCode = parameterModel.ParameterCode,
                                ParamName = parameterModel.ParameterName,
                                RawValue = item.Value,
                                ParamValue = item.Value,
                                PrimaryUnit = parametersInfo?.PrimaryUnit,
                                Unit = parameterModel.SelectedUnit,
                                ParamDisplayValue = PopulateDisplayValue(item.Value, parameterModel.ParameterCode, parameterModel.SelectedUnit),
                                VisibilityOrder = parameterModel.VisibilityOrder,
                                IsVisible = parameterModel.IsVisible,
                                SerialNumber = item.SerialNumber
                            });
                        }
                    }
                    
                    // Derived rows follow the raw rows: resistivity, then density, then sigma-T,
                    // then DO.
                    List<LiveDataModel> resistivityParamDetails = GetResistivityParameters(dataRecord, parameterData, parameterInfo);
                    List<LiveDataModel> sigmaParameterDetails = GetSigmaParameters(dataRecord, parameterData, parameterInfo);
                    List<LiveDataModel> sigmaTParameterDetails = GetSigmaTParameters(dataRecord, parameterData, parameterInfo);
                    List<LiveDataModel> dOLocalBarameterDetails = GetDOLocaPBarameters(dataRecord, parameterData, parameterInfo);

                    BinFileDataList.AddRange(resistivityParamDetails);
                    BinFileDataList.AddRange(sigmaParameterDetails);
                    BinFileDataList.AddRange(sigmaTParameterDetails);
                    // A derived DO row is added only when no row with the same code and serial
                    // number exists, so a DO value already logged in the record takes precedence.
                    foreach (var doLocalB in dOLocalBarameterDetails)
                    {
                        if (BinFileDataList.Find(x => x.ParamCode == doLocalB.ParamCode && x.SerialNumber == doLocalB.SerialNumber) == null)
                        {
                            BinFileDataList.Add(doLocalB);
                        }
                    }

                    // The site name is read null-safely, and every row gets the same fixed
                    // TimeFraction string.
                    savedDataToExport.Add(            
                        new ExportDataModel
                        {
                            LiveDataModels = BinFileDataList?.ToList(),
                            SelectedLake = binSession?.SiteInfo?.SiteName,
                            TimeFraction = "00:00:01",
                            CapturedLiveDataDateTime = dataRecord.TimeStamp
                        });
                }
            });
            return savedDataToExport;
        }


        /// <summary>
        /// Requests packets by a zero-based index and returns the bytes in order. It returns null
        /// only when the maximum packet size cannot be read; any other failure returns the bytes
        /// gathered so far, which Download then rejects by length.
        /// </summary>
        private async Task<IList<byte>> DownloadBytes(HardwareType hardwareType, byte[] sondeAddress, int sizeInBytes)
        {
            int failCount = 0;
            List<byte> binFileData = new List<byte>();

            ICommandExecutor commandExecutor = new CommandExecutor(CommunicationController.Instance);
            int maxDataSize = await GetMaxDataSize(commandExecutor, sondeAddress);
            if (maxDataSize == -1)
            {
                return null;
            }

            // The wait time per packet depends on the hardware type; see GetRepsonseWaitingTime.
            var repsonseWatingTime = GetRepsonseWaitingTime(hardwareType);
            int index = 0;

            // Nothing in this loop compares the collected bytes to fileSize. It ends on an empty
            // packet, a null reply, three invalid packets in a row for one index, a status change,
            // or cancel.
            while (CommunicationController.Instance.CurrentCommunicationStatus == CommunicationStatus.READY && !IsCancelBinFilesCommand)
            {
                List<byte> bytesDataToSend = index.ToBytesBigEndian().ToList();

                var commandInfo = new CommandInfo
                {
                    Data = bytesDataToSend,
                    DestinationAddress = sondeAddress,
                    DeviceMeasurement = new byte[] { 0x00, 0x01 },
                    Variable = 239,
                    RepsonseWaitingTime = repsonseWatingTime

                };

                var commandResponse = await commandExecutor.ExecuteGetAsync(commandInfo);

                // A null reply ends the download early with the partial data.
                if (commandResponse == null || commandResponse.Response == null)
                {
                    return binFileData;
                }

                var responseByteData = commandResponse.Response as List<byte>;

                if (responseByteData != null && !responseByteData.Any())
                {
                    break;
                }

                // A valid packet is appended, the index moves on and the failure count resets. An
                // invalid packet retries the same index: failCount goes 0 to 1, then 1 to 2, and
                // the third invalid reply in a row breaks the loop.
                if (IsValidPacket(maxDataSize, fileSize, index, responseByteData.Count))
                {
                    binFileData.AddRange(responseByteData);
                    index++;
                    failCount = 0;
                }
                else
                {
                    if (failCount >= 2)
                    {
                        break;
                    }
                    failCount++;
                }
            }
            return binFileData;
        }

        /// <summary>
        /// Computes the zero-based index of the last packet. For example, 1000 bytes with a
        /// 256-byte limit gives 1000/256 = 3, minus 1 = 2, and the remainder 232 adds 1, so the
        /// result is 3. With 512 bytes the result is 1, and any count up to the limit gives 0.
        /// </summary>
        private int GetLastIndexForData(int bytesCount, int maxDataSize)
        {
            if (bytesCount <= maxDataSize)
            {
                return 0;
            }

            int lastIndex = 0;
            lastIndex = bytesCount / maxDataSize - 1;
            if (bytesCount % maxDataSize > 0)
            {
                lastIndex++;
            }

            return lastIndex;
        }

        /// <summary>
        /// Picks a per-model response wait for packet requests; any hardware type not listed uses
        /// 500.
        /// </summary>
        private static int GetRepsonseWaitingTime(HardwareType hardwareType)
        {
            int repsonseWatingTime = 500;
            if (hardwareType == HardwareType.MINI_AQUA_TROLL)
                repsonseWatingTime = 350;
            else if (hardwareType == HardwareType.AQUA_TROLL200)
                repsonseWatingTime = 150;
            else if (hardwareType == HardwareType.AQUA_TROLL600_VENT)
                repsonseWatingTime = 200;
            else if (hardwareType == HardwareType.AQUA_TROLL600)
                repsonseWatingTime = 100;
            return repsonseWatingTime;
        }

        /// <summary>
        /// Checks a packet's length against its index. With a 1000-byte file and a 256-byte limit,
        /// 1000 % 256 = 232 is not zero, so indices 0 to 2 must be 256 bytes long and index 3
        /// (1000/256) must be 232. A 100-byte file must arrive as a single 100-byte packet at index
        /// 0. A 512-byte file needs 256 bytes in every packet.
        /// </summary>
        private bool IsValidPacket(int expectedDataLength, int fileSizeInBytes, int index, int currentDataLength)
        {
            // Only index 0 of a file smaller than the limit reaches this branch.
            if (index == 0 && fileSizeInBytes < expectedDataLength)
            {
                //min file data size is less max expected data size
                return currentDataLength == fileSizeInBytes;
            }
            if (fileSizeInBytes % expectedDataLength == 0)
            {
                //file data size is completely divisible by given data size
                return currentDataLength == expectedDataLength;
            }
            else if ((fileSizeInBytes / expectedDataLength) == index)
            {
                //last packet with data less than expected data size
                return currentDataLength == fileSizeInBytes % expectedDataLength;
            }
            else
            {
                //middle packets with expected data size
                return currentDataLength == expectedDataLength;
            }
        }

        /// <summary>
        /// Asks variable 9 for the device's largest data payload. BitConverter gives a 4-byte zero,
        /// and the reversal keeps it big-endian. The reply is unboxed as a short, and a zero,
        /// negative or missing value gives -1.
        /// </summary>
        private async Task<int> GetMaxDataSize(ICommandExecutor commandExecutor, byte[] sondeAddress)
        {
            int dataLength = -1;
            List<byte> data = new List<byte>(BitConverter.GetBytes((int)0));
            data.Reverse();
            var commandInfo = new CommandInfo()
            {
                 Data= data,
                 DestinationAddress = sondeAddress,
                DeviceMeasurement = new byte[2],
                Variable = 9
            };

            var packetMaxSize = await commandExecutor.ExecuteGetAsync(commandInfo);
            if (packetMaxSize != null && packetMaxSize.Response != null)
            {
                var packetMaxLength = (short)packetMaxSize.Response;
                if (packetMaxLength > 0)
                {
                    dataLength = packetMaxLength;
                }
            }
            return dataLength;
        }

        /// <summary>
        /// Converts every code-18 value in the record to the unit selected for RESDO and outputs
        /// the rows under the RESDO code. NaN or infinite results keep their value but show an
        /// empty display string. The RESDO parameter row is dereferenced without a check, so it
        /// must exist whenever such values are present.
        /// </summary>
        private List<LiveDataModel> GetResistivityParameters(DataRecord dataRecord, IList<ParametersModel> parameterData, IList<ParameterInfo> parametersInfo)
        {
            List<LiveDataModel> resitivityParamDetails = new List<LiveDataModel>();
            List<BinaryParameterInfo> resitivityParam = dataRecord.ParametersInfo.Where(a => a.Code == 18).ToList();
            ParametersModel parameterModel = parameterData.FirstOrDefault(o => o.ParameterCode == (int)ParameterCodes.RESDO);
            ParameterInfo parameterInfo = parametersInfo.FirstOrDefault(o => o.ParameterCode == (int)ParameterCodes.RESDO);

            foreach (BinaryParameterInfo item in resitivityParam)
            {
                string paraValue = string.Empty;
                float paramValue = UnitConversionUtility.Instance.ConvertResistivity(item.Value, parameterModel.SelectedUnit);
                if (float.IsNaN(paramValue) || float.IsInfinity(paramValue))
                {
                    paraValue = string.Empty;
                }
                else
                {
                    paraValue = Utility.Instance.GetRoundedFloatValue(paramValue, UnitConversionUtility.Instance.GetNumberOfDecimalsPointForSensorParameter(parameterModel.ParameterCode, paramValue, parameterModel.SelectedUnit));
                }

                resitivityParamDetails.Add(
                    new LiveDataModel
                    {
                        ParamCode = parameterModel.ParameterCode,
                        ParamName = parameterModel.ParameterName,
                        RawValue  = paramValue,
                        ParamValue = paramValue,
                        PrimaryUnit = parameterInfo?.PrimaryUnit,
                        Unit = parameterModel.SelectedUnit,
                        ParamDisplayValue = paraValue,
                        VisibilityOrder = parameterModel.VisibilityOrder,
                        IsVisible = parameterModel.IsVisible,
                        SerialNumber = item.SerialNumber
                    });
            }

            return resitivityParamDetails;
        }

        /// <summary>
        /// Computes sigma-T for each CONDRAW value, using the record's first TEMP value for every
        /// row, and reports it under the CONDSALINITY code. No rows are made unless both CONDRAW
        /// and TEMP values are present, and each row keeps the serial number of its conductivity
        /// value.
        /// </summary>
        private List<LiveDataModel> GetSigmaTParameters(DataRecord dataRecord, IList<ParametersModel> parameterData, IList<ParameterInfo> parametersInfo)
        {
            List<LiveDataModel> sigmaTParamDetails = new List<LiveDataModel>();

            List<BinaryParameterInfo> conductivityRawValues = dataRecord.ParametersInfo.Where(x => x.Code == (int)ParameterCodes.CONDRAW)?.ToList();

             BinaryParameterInfo temperatureValue = dataRecord.ParametersInfo.Where(x => x.Code == (int)ParameterCodes.TEMP)?.FirstOrDefault();
            ParametersModel parameterModel = parameterData.FirstOrDefault(o => o.ParameterCode == (int)ParameterCodes.CONDSALINITY);
            ParameterInfo parameterInfo = parametersInfo.FirstOrDefault(o => o.ParameterCode == (int)ParameterCodes.CONDSALINITY);

            if (conductivityRawValues != null  && conductivityRawValues.ToList().Count > 0 && temperatureValue != null)
            {
                foreach (BinaryParameterInfo item in conductivityRawValues)
                {
                    float paramValue = (float)CalculateSeaWaterDensity.Instance.CalculateSeawaterSigmaT((double)item.Value, temperatureValue.Value);

                    var paramDisplayValue = string.Empty;

                    if (float.IsNaN(paramValue) || float.IsInfinity(paramValue))
                    {
                        paramDisplayValue = string.Empty;
                    }
                    else
                    {
                        paramDisplayValue = Utility.Instance.GetRoundedFloatValue(paramValue, UnitConversionUtility.Instance.GetNumberOfDecimalsPointForSensorParameter(parameterModel.ParameterCode, paramValue, parameterModel.SelectedUnit));
                    }

                    sigmaTParamDetails.Add(
                        new LiveDataModel
                        {
                            ParamCode = parameterModel.ParameterCode,
                            ParamName = parameterModel.ParameterName,
                            RawValue = paramValue,
                            ParamValue = paramValue,
                            PrimaryUnit = parameterInfo?.PrimaryUnit,
                            Unit = parameterModel.SelectedUnit,
                            ParamDisplayValue = paramDisplayValue,
                            VisibilityOrder = parameterModel.VisibilityOrder,
                            IsVisible = parameterModel.IsVisible,
                            SerialNumber = item.SerialNumber
                        });
                }
            }
            return sigmaTParamDetails;
        }
        /// <summary>
        /// Computes density for each CONDRAW value under the CONDDENSITY code. It uses whichever
        /// TDSMGL or CONDSALINITYPPT entry comes first in the record, plus the first TEMP value.
        /// All three inputs must be present, or the list comes back empty.
        /// </summary>
        private List<LiveDataModel> GetSigmaParameters(DataRecord dataRecord, IList<ParametersModel> parameterData, IList<ParameterInfo> parametersInfo)
        {
            List<LiveDataModel> sigmaParamDetails = new List<LiveDataModel>();

            List<BinaryParameterInfo> conductivityRawValues = dataRecord.ParametersInfo.Where(x => x.Code == (int)ParameterCodes.CONDRAW)?.ToList();

            BinaryParameterInfo salinityOrTDSValue = dataRecord.ParametersInfo.Where(x => x.Code == (int)ParameterCodes.TDSMGL || x.Code == (int)ParameterCodes.CONDSALINITYPPT)?.FirstOrDefault();
            BinaryParameterInfo temperatureValue = dataRecord.ParametersInfo.Where(x => x.Code == (int)ParameterCodes.TEMP)?.FirstOrDefault();
            ParametersModel parameterModel = parameterData.FirstOrDefault(o => o.ParameterCode == (int)ParameterCodes.CONDDENSITY);
            ParameterInfo parameterInfo = parametersInfo.FirstOrDefault(o => o.ParameterCode == (int)ParameterCodes.CONDDENSITY);

            if (conductivityRawValues != null && conductivityRawValues.ToList().Count > 0 && salinityOrTDSValue != null && temperatureValue != null)
            {
                foreach (BinaryParameterInfo item in conductivityRawValues)
                {
                    float paramValue = (float)CalculateSeaWaterDensity.Instance.CalculateSeawaterSigma((double)item.Value, salinityOrTDSValue.Value, temperatureValue.Value);

                    var paramDisplayValue = string.Empty;

                    if (float.IsNaN(paramValue) || float.IsInfinity(paramValue))
                    {
                        paramDisplayValue = string.Empty;
                    }
                    else
                    {
                        paramDisplayValue = Utility.Instance.GetRoundedFloatValue(paramValue, UnitConversionUtility.Instance.GetNumberOfDecimalsPointForSensorParameter(parameterModel.ParameterCode, paramValue, parameterModel.SelectedUnit));
                    }

                    sigmaParamDetails.Add(
                        new LiveDataModel
                        {
                            ParamCode = parameterModel.ParameterCode,
                            ParamName = parameterModel.ParameterName,
                            ParamValue = paramValue,
                            RawValue = paramValue,
                            PrimaryUnit = parameterInfo?.PrimaryUnit,
                            Unit = parameterModel.SelectedUnit,
                            ParamDisplayValue = paramDisplayValue,
                            VisibilityOrder = parameterModel.VisibilityOrder,
                            IsVisible = parameterModel.IsVisible,
                            SerialNumber = item.SerialNumber
                        });
                }
            }
            return sigmaParamDetails;
        }

        /// <summary>
        /// Derives one DOLOCALB row per ROX value, using the record's first BARO value for every
        /// row. With no ROX values or no BARO value, it returns an empty list.
        /// </summary>
        private List<LiveDataModel> GetDOLocaPBarameters(DataRecord dataRecord, IList<ParametersModel> parameterData, IList<ParameterInfo> parametersInfo)
        {
            List<LiveDataModel> dOLocaPParamDetails = new List<LiveDataModel>();

            List<BinaryParameterInfo> rOxValue = dataRecord.ParametersInfo.Where(a => a.Code == (int)ParameterCodes.ROX)?.ToList();
            BinaryParameterInfo barometricPressureValue = dataRecord.ParametersInfo.Where(x => x.Code == (int)ParameterCodes.BARO)?.FirstOrDefault();
            ParametersModel parameterModel = parameterData.FirstOrDefault(o => o.ParameterCode == (int)ParameterCodes.DOLOCALB);
            ParameterInfo parameterInfo = parametersInfo.FirstOrDefault(o => o.ParameterCode == (int)ParameterCodes.DOLOCALB);

            if (rOxValue.Any() && barometricPressureValue != null)
            {
                foreach (BinaryParameterInfo item in rOxValue)
                {
                    float paramValue = UnitConversionUtility.Instance.GetDOLocalB(item.Value,barometricPressureValue.Value);

                    var paramDisplayValue = Utility.Instance.GetRoundedFloatValue(paramValue, UnitConversionUtility.Instance.GetNumberOfDecimalsPointForSensorParameter(parameterModel.ParameterCode, paramValue, parameterModel.SelectedUnit));

                    dOLocaPParamDetails.Add(
                        new LiveDataModel
                        {
                            ParamCode = parameterModel.ParameterCode,
                            ParamName = parameterModel.ParameterName,
                            ParamValue = paramValue,
                            RawValue = paramValue,
                            PrimaryUnit = parameterInfo?.PrimaryUnit,
                            Unit = parameterModel.SelectedUnit,
                            ParamDisplayValue = paramDisplayValue,
                            VisibilityOrder = parameterModel.VisibilityOrder,
                            IsVisible = parameterModel.IsVisible,
                            SerialNumber = item.SerialNumber
                        });
                }
            }
            return dOLocaPParamDetails;
        }
        #endregion
    }
}
