/*
 * Lists the .bin files held by a sonde found on the device network, downloads the one the user
 * picks, parses it into sessions and writes each session's records out as CSV files, recording in
 * the database that the file was imported. The constructor starts a background listing, and
 * GetBinFiles, GetFileNamesFromEXO, FilterBinFiles and UpdateStatusOfImportedFiles fill
 * ImportedFiles in that order. DowloadFile runs the download, parse, convert and export steps
 * through the shared ImportDataFromDeviceController singleton. IsProgressVisible is raised before
 * slow work and cleared on each exit path; CancelBinFilesCommand signals cancellation through a
 * flag on the same singleton.
 */
using VelvoLio.Common;
using VelvoLio.Controller;
using VelvoLio.Controller.Functionality;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Interfaces;
using VelvoLio.Models;
using VelvoLio.Models.BinaryFile;
using VelvoLio.Models.ResponseModels;
using VelvoLio.Shared.ViewModels.DataModels;
using MvvmHelpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelvoLio.Shared.ViewModels.DataManagement
{
    public class ImportFileListViewModel : BaseDataManagementViewModel
    {
        #region Members

        /// <summary>
        /// Holds the singleton controller, so the cancel flag set here is seen by every other user
        /// of ImportDataFromDeviceController.Instance.
        /// </summary>
        private ImportDataFromDeviceController importDataFromDeviceController;
        private ExoFileModel selectedFile;
        private List<ExportDataModel> _dataToExport;
        private string _fileName;
        private ObservableCollection<FileImportDetailsModel> _importedFiles;
        /// <summary>
        /// Subscribed in the constructor; its handler expects event args that are a
        /// GenericDataModel carrying a bool Response.
        /// </summary>
        private event EventHandler downloadFileEvent;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the selected file.
        /// </summary>
        /// <value>
        /// The selected file.
        /// </value>
        public ExoFileModel SelectedFile
        {
            get
            {
                return selectedFile;
            }
            set
            {
                selectedFile = value;
                OnPropertyChanged("SelectedFile");
            }
        }

        /// <summary>
        /// Rows read by the parameterless ExportDataToCSV overload, which sets this back to null
        /// after writing.
        /// </summary>
        public List<ExportDataModel> DataToExport
        {
            get
            {
                return _dataToExport;
            }
            set
            {
                _dataToExport = value;
                OnPropertyChanged("DataToExport");
            }
        }

        /// <summary>
        /// Base name, without ".csv", used by the parameterless export and matched against
        /// ImportedFiles entries when marking them imported.
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                OnPropertyChanged("FileName");
            }
        }

        public ObservableCollection<FileImportDetailsModel> ImportedFiles
        {
            get
            {
                return _importedFiles;
            }
            set
            {
                _importedFiles = value;
                OnPropertyChanged("ImportedFiles");
            }
        }

        #endregion

        #region Contructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportFileListViewModel"/> class.
        /// </summary>
        public ImportFileListViewModel()
        {

            this.importDataFromDeviceController = ImportDataFromDeviceController.Instance;
            // The singleton may still carry true from an earlier CancelBinFilesCommand, so the
            // flag is reset before a new listing starts.
            this.importDataFromDeviceController.IsCancelBinFilesCommand = false;
            Title = "Import Sonde Data";
            downloadFileEvent += ImportFileListViewModel_downloadFileEvent;
            IsProgressVisible = true;
            if (ImportedFiles != null)
            {
                ImportedFiles.Clear();
            }
            // The listing runs on a pool thread, so the constructor returns before ImportedFiles
            // is filled; any exception from GetBinFiles becomes a "no files" alert and hides the
            // progress indicator.
            Task.Run(async () =>
            {
                try
                {
                    await GetBinFiles();
                }
                catch (Exception)
                {
                    IsProgressVisible = false;
                    UIMessageController.DisplayCustomAlert("No files available in device.");
                }
            });
        }

        private void ImportFileListViewModel_downloadFileEvent(object sender, EventArgs e)
        {
            // The cast requires e to be a GenericDataModel whose Response is a boxed bool; the
            // message chosen here is shown only after the export and database updates.
            string response = (bool)(e as GenericDataModel).Response ? "Download complete. Please find the file from the downloads folder" : "Error in downloading. Please try again.";
            // DataToExport and FileName must be set before ExportDataToCSV, because the
            // parameterless overload reads both properties.
            DataToExport = ImportDataFromDeviceController.Instance.GetDataToExport();
            FileName = ImportDataFromDeviceController.Instance.GetFileName();
            ExportDataToCSV();
            // ToList takes a snapshot, so every entry whose name matches is marked and saved even
            // though items are changed inside the loop.
            foreach (FileImportDetailsModel item in ImportedFiles.Where(o => o.FileName == FileName).ToList())
            {
                item.IsImported = true;
                DBController.Instance.SaveBinDataHeader(item);
            }
            ImportDataFromDeviceController.Instance.ShowToastMessage(response);
            IsProgressVisible = false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the name of the bin files.
        /// </summary>
        private async Task GetBinFiles()
        {
            byte[] ip;
            // When no sonde address is found, ip is not used and the user only sees the "no files"
            // alert.
            if (AddressUtil.IsSondeAvailableInExoNetwork(ApplicationState.Instance.DeviceNetwork, out ip))
            {
                List<FileImportDetailsModel> binFilesFromSonde = await importDataFromDeviceController.GetDirectoryNames(ip);
                // On an empty listing ImportedFiles keeps its previous value and IsRecordPresent
                // is left unchanged.
                if (binFilesFromSonde.Count == 0)
                {
                    UIMessageController.DisplayCustomAlert("No files available in device.");
                }
                else
                {
                    GetFileNamesFromEXO(binFilesFromSonde);
                }
            }
            else
            {
                UIMessageController.DisplayCustomAlert("No files available in device.");
            }
            // Reached on both the success and the failure branch, so the indicator clears once the
            // listing ends without an exception.
            IsProgressVisible = false;
        }

        /// <summary>
        /// Gets the name of the files.
        /// </summary>
        /// <param name="binFilesFromSonde">The bin files from sonde.</param>
        private void GetFileNamesFromEXO(List<FileImportDetailsModel> binFilesFromSonde = null)
        {
            // Replaces the whole collection, which raises ImportedFiles property change so the
            // bound list rebinds.
            ImportedFiles = FilterBinFiles(binFilesFromSonde);
            // The database lookup runs on another task after the assignment above, so it walks the
            // filtered collection and updates items in place while the UI is already shown.
            Task.Run(() =>
            {
                UpdateStatusOfImportedFiles();
            });
            IsProgressVisible = false;
            IsRecordPresent = true;
        }

        /// <summary>
        /// Updates the status of imported files from db.
        /// </summary>
        private void UpdateStatusOfImportedFiles()
        {
            foreach (var item in ImportedFiles)
            {
                FileImportDetailsModel binFile = DBController.Instance.GetBinDataHeader(item.FileName);
                // Only turns a false flag into true; a database row with IsImported false never
                // clears a flag already set.
                if (binFile != null && binFile.IsImported)
                {
                    item.IsImported = binFile.IsImported;
                }
            }
        }

        /// <summary>
        /// Guards run in order (already imported, free memory, battery) and each failure returns
        /// with an alert before any network or file work starts.
        /// </summary>
        public async void DowloadFile(FileImportDetailsModel item)
        {
            if (item != null)
            {
                if (item.IsImported)
                {
                    UIMessageController.DisplayCustomAlert("File already downloaded"); return;
                }
                if (!IsMemoryAvailable(item.FileSize))
                {
                    UIMessageController.DisplayCustomAlert("Low memory. Unable to download."); return;
                }
                // ChargeLevel is a 0 to 1 fraction: 0.09 gives 9 and blocks the download, while
                // 0.10 gives 10 and passes.
                if (Battery.ChargeLevel * 100 < 10)
                {
                    UIMessageController.DisplayCustomAlert("Low battery. Unable to download."); return;
                }
                byte[] ip;
                // The bool result is discarded; whatever ip the call produces is stored as the
                // communication address and passed to Download.
                AddressUtil.IsSondeAvailableInExoNetwork(ApplicationState.Instance.DeviceNetwork, out ip);
                CommunicationController.Instance.SondeAddress = ip;
                IsProgressVisible = true;
                var res = await ImportDataFromDeviceController.Instance.Download(item.FileName, ApplicationState.Instance.RootDeviceType(), ip);
                if (!res)
                {
                    IsProgressVisible = false;
                    UIMessageController.DisplayCustomAlert("Error in downloading.Please try again."); return;
                }
                else
                {
                    List<ExportDataModel> csvData = new List<ExportDataModel>();
                    BinaryFileInfo binFile = null;

                    try
                    {
                        // Reads the downloaded file from the "Data Management" root path joined
                        // with the file name.
                        BinaryFileParser parser = new BinaryFileParser(DependencyService.Get<IExport>().RootFilePath("Data Management") + "/" + item.FileName, DependencyService.Get<IExport>());
                        binFile = parser.Parse();
                        // A null result or a null Sessions list is reported as a parse error and
                        // stops the import.
                        if (binFile == null || binFile.Sessions == null)
                        {
                            IsProgressVisible = false;
                            UIMessageController.DisplayCustomAlert("Error in parsing .bin file."); return;
                        }
                        else if (!binFile.Sessions.Where(a => a.DataRecords != null).SelectMany(a => a.DataRecords).Any())
                        {
                            if (File.Exists(DependencyService.Get<IExport>().RootFilePath("Data Management") + "/" + item.FileName))
                            {
                                DependencyService.Get<IDeleteService>().DeleteFileFromDownload(item.FileName, "Data Management");
                            }
                            IsProgressVisible = false;
                            UIMessageController.DisplayCustomAlert("There are no datasets in the file : " + item.FileName); return;
                        }
                    }
                    catch (Exception ex)
                    {
                        IsProgressVisible = false;
                        UIMessageController.DisplayCustomAlert("Error in parsing .bin file."); return;
                    }
                    try
                    {
                        // Each session becomes its own CSV. Session 0 keeps the file name and
                        // later sessions get "_i", so "A.bin" yields "A.bin.csv" and
                        // "A.bin_1.csv". A session that converts to nothing is skipped but still
                        // uses up its index, so an empty session 1 gives "A.bin.csv" and
                        // "A.bin_2.csv".
                        for (int i = 0; i < binFile.Sessions.Count; i++)
                        {
                            csvData = await ImportDataFromDeviceController.Instance.ConvertBinFileToCsvData(binFile.Sessions[i]);
                            if (csvData != null && csvData.Count > 0)
                            {
                                if (i > 0)
                                {
                                    await ExportDataToCSV(string.Format("{0}_{1}", item.FileName, i), csvData);
                                }
                                else
                                {
                                    await ExportDataToCSV(item.FileName, csvData);
                                }
                            }
                        }
                        // The imported flag is saved only after every session has been converted,
                        // so a conversion failure leaves the file eligible for another download.
                        foreach (var subitem in ImportedFiles.Where(o => o.FileName == item.FileName).ToList())
                        {
                            subitem.IsImported = true;
                            DBController.Instance.SaveBinDataHeader(subitem);
                        }
                        IsProgressVisible = false;
                        UIMessageController.DisplayCustomAlert("Download complete. Please find the file in manage recorded data.");
                    }
                    catch (Exception ex)
                    {
                        IsProgressVisible = false;
                        UIMessageController.DisplayCustomAlert("Error in converting .bin file to CSV."); return;
                    }
                }
            }
        }

        /// <summary>
        /// Writes DataToExport under FileName plus ".csv", waits one second, then clears
        /// DataToExport so the rows are not reused on a later call.
        /// </summary>
        public async Task ExportDataToCSV(bool isSinglePointMemory = false)
        {
            ExportDataToCSV csvExport = new ExportDataToCSV();
            StringBuilder results = await csvExport.ExportData(DataToExport, isSinglePointMemory);
            string fileName = FileName + ".csv";
            DependencyService.Get<IExport>().ExportToCSV(results, fileName);
            await Task.Delay(1000);
            DataToExport = null;
        }

        /// <summary>
        /// Same export path as the overload above but with caller-supplied rows and name; nothing
        /// is cleared afterwards.
        /// </summary>
        public async Task ExportDataToCSV(string fileName, List<ExportDataModel> csvData)
        {
            ExportDataToCSV csvExport = new ExportDataToCSV();
            StringBuilder results = await csvExport.ExportData(csvData, false);
            fileName = fileName + ".csv";
            DependencyService.Get<IExport>().ExportToCSV(results, fileName);
            await Task.Delay(1000);
        }

        /// <summary>
        /// Sets the shared cancel flag, blocks the calling thread for one second, then drops the
        /// buffered file bytes held by Utility.Instance.
        /// </summary>
        public void CancelBinFilesCommand()
        {
            importDataFromDeviceController.IsCancelBinFilesCommand = true;
            Thread.Sleep(1000);
            Utility.Instance.FileBytes = null;
        }


        /// <summary>
        /// Returns an empty collection for null input. Otherwise it copies only the entries whose
        /// name ends in ".bin" in any letter case ("LOG.BIN" is kept) into new model objects, so
        /// later flag changes do not touch the controller's list.
        /// </summary>
        private ObservableCollection<FileImportDetailsModel> FilterBinFiles(List<FileImportDetailsModel> binFilesFromSonde)
        {
            ObservableCollection<FileImportDetailsModel> collection = new ObservableCollection<FileImportDetailsModel>();
            if (binFilesFromSonde != null)
            {
                foreach (var item in binFilesFromSonde)
                {
                    if (item.FileName.EndsWith(".bin", StringComparison.InvariantCultureIgnoreCase))
                    {
                        collection.Add(new FileImportDetailsModel()
                        {
                            CreatedDate = item.CreatedDate,
                            CreateTime = item.CreateTime,
                            FileName = item.FileName,
                            FileSize = item.FileSize,
                            FullName = item.FullName,
                            ID = item.ID,
                            IsImported = item.IsImported,
                            IsSelected = item.IsSelected
                        });
                    }
                }
            }
            return collection;
        }

        #endregion
    }
}
