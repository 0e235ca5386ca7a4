/*
 * Builds the list of recorded measurement files shown on the data management page and handles
 * selecting and deleting them. On construction it starts a background scan of the "Data
 * Management" export folder. Files already stored in the database are taken from there; others are
 * parsed from their CSV text and saved, along with their instrument serial numbers. Once the scan
 * finishes, the list is rebuilt from the database, keeping only rows whose file is still on disk.
 * Long-press, select-all and per-item selection changes drive a selection mode, and
 * DeleteSelectedFiles removes the selected files from disk, the database and the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VelvoLio.Controller.Functionality;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Interface;
using VelvoLio.Interfaces;
using VelvoLio.Models;
using VelvoLio.Shared.Helpers;
using Xamarin.Forms;

namespace VelvoLio.Shared.ViewModels.DataManagement
{
    public class RecordedDataPageViewModel : BaseDataManagementViewModel
    {
        /// <summary>
        /// Set once by Initialization; UpdateListItemSource does nothing until this task has
        /// completed, so calls made during the scan leave the list unchanged.
        /// </summary>
        private Task _fetchRecordedDataTask;
        private bool _isSelectAll;
        private IExport _exportService;
        /// <summary>
        /// File models found on disk in the latest scan; GetValidExoFileData uses it to decide
        /// which database rows still have a file.
        /// </summary>
        private List<ExoFileModel> _exoFileModels;
        private bool _isSelectionVisible;
        private int _selectedCount;
        /// <summary>
        /// Both formats put two spaces between date and time, matching how GetExoDataFromCsv joins
        /// the date and time columns.
        /// </summary>
        private readonly string[] dateFormats = new string[] { "MM-dd-yyyy  hh:mm:ss tt", "MM/dd/yyyy  hh:mm:ss tt" };
        private bool _showNavigationBar = true;

        /// <summary>
        /// Returns 0 when the list has not been loaded yet.
        /// </summary>
        public int ListRecordedCount => ListDeviceFileData?.Count() ?? 0;

        public bool ShowNavigationBar { 
         get => _showNavigationBar; 
         set 
            {
                _showNavigationBar = value;
                OnPropertyChanged("ShowNavigationBar");
            }
        }

        public ICommand LongPressedCommand { get; private set; }
        public ICommand SelectAllCommand { get; private set; }

        public bool IsSelectionVisible { 
            get => _isSelectionVisible; 
            set
            {
                _isSelectionVisible = value;
                OnPropertyChanged("IsSelectionVisible");
            }
        }
        
        public bool IsSelectAll
        {
            get => _isSelectAll;
            set
            {
                _isSelectAll = value;
                OnPropertyChanged("IsSelectAll");
            }
        }

        public int SelectedCount
        {
            get => _selectedCount;
            set
            {
                _selectedCount = value;
                OnPropertyChanged("SelectedCount");
            }
        }

        public RecordedDataPageViewModel()
        {
            Title = "Manage Recorded Data";
            LongPressedCommand = new Command<ExoFileModel>(OnLongPressed);
            SelectAllCommand = new Command(OnSelectAllExecuted);
            _exportService = DependencyService.Get<IExport>();
            // Runs in the background so the constructor returns at once; errors from the scan are
            // reported inside Initialization.
            _ = Task.Run(async () =>
              {
                  await Initialization();
              });
        }
        private async Task Initialization()
        {
            await Utils.Instance.StartLoader("Loading");
            _fetchRecordedDataTask = GetFilesFromDownload();
            // The continuation runs whether or not the scan failed: a failure shows its base
            // exception message as a toast on the main thread, and the list is still refreshed and
            // the loader stopped. Unwrap makes the await wait for the async continuation itself,
            // not just for it to start.
            await _fetchRecordedDataTask.ContinueWith(async t =>
            {
                if (t.IsFaulted)
                {
                    var message = t.Exception.GetBaseException().Message;
                    Device.BeginInvokeOnMainThread(() => DependencyService.Get<IMessage>().ShowToastMessage(message));
                }
                await UpdateListItemSource();
                await Utils.Instance.StopLoader();
            }).Unwrap();
        }
        private async Task GetFilesFromDownload()
        {
            await Task.Run(() =>
            {
                _exoFileModels = new List<ExoFileModel>();
                var exoFilesToSave = new List<ExoFileModel>();
                // Only the top level of the folder is read; subfolders are ignored.
                var allfilesPath = Directory.GetFiles(_exportService.RootFilePath("Data Management"), "*.*", SearchOption.TopDirectoryOnly);
                // Keeps CSV files with the measurement-export name prefix and every .bin file,
                // with case-insensitive matching.
                foreach (var filePath in allfilesPath.Where(p => (Path.GetFileName(p).StartsWith("Bralevo Measurement File Export - ", StringComparison.InvariantCultureIgnoreCase) && Path.GetFileName(p).EndsWith(".csv", StringComparison.InvariantCultureIgnoreCase)) || Path.GetFileName(p).EndsWith(".bin", StringComparison.InvariantCultureIgnoreCase)))
                {
                    var exoFileName = Path.GetFileName(filePath);
                    // A file already in the database is taken from there by name and is not parsed
                    // again.
                    var exoFileFromDb = DBController.Instance.GetExoFile(exoFileName);
                    if (exoFileFromDb != null)
                    {
                        _exoFileModels.Add(exoFileFromDb);
                        continue;
                    }
                    var exoFileModel = GetExoData(filePath, allfilesPath);

                    if (exoFileModel != null)
                    {
                        _exoFileModels.Add(exoFileModel);
                        exoFilesToSave.Add(exoFileModel);
                        if (exoFileModel.InstrumentSerialNoList != null)
                        {
                            // Serial numbers are stored per file name without extension; existing
                            // pairs are skipped.
                            SaveSerialNumberInDb(exoFileModel.InstrumentSerialNoList, exoFileModel.FileNameWithoutExtension);
                        }
                    }
                }
                if (exoFilesToSave.Any())
                {
                    // New models are saved in one batch after the loop, and only if there are any.
                    DBController.Instance.SaveAllExoFileData(exoFilesToSave);
                }
            });
        }
        /// <summary>
        /// Returns a model for an export CSV, a merged model for a .bin file, or null for any other
        /// file or a .bin with no readable companion CSV.
        /// </summary>
        private ExoFileModel GetExoData(string filePath, string[] allfilesPath)
        {
            var fileName = Path.GetFileName(filePath);
            if (fileName.StartsWith("Bralevo Measurement File Export - ", StringComparison.InvariantCultureIgnoreCase) && fileName.EndsWith(".csv", StringComparison.InvariantCultureIgnoreCase))
            {
                return GetExoDataFromCsv(filePath, fileName);
            }
            else if(fileName.EndsWith(".bin", StringComparison.InvariantCultureIgnoreCase))
            {
                var list = new List<ExoFileModel>();
                int sampleCount = 0;
                string filePathList = string.Empty;
                var instrumentSerialNoList = new List<string>();
                // A .bin file's data is read from CSV files whose full path begins with the .bin
                // path, such as "name.bin.csv".
                var listCsvFile = Array.FindAll(allfilesPath, x => x.EndsWith(".csv", StringComparison.OrdinalIgnoreCase) && x.StartsWith(filePath, StringComparison.OrdinalIgnoreCase));
                foreach (var fileCSV in listCsvFile)
                {
                    var exoFileFromCsv = GetExoDataFromCsv(fileCSV, fileName);
                    if (exoFileFromCsv != null)
                    {
                        list.Add(exoFileFromCsv);
                    }
                }
                // With several companion CSVs, the sample counts are summed, the serial lists
                // concatenated and the paths joined with commas. Start values come from the first
                // CSV and end values from the last, in the order the directory listing returned
                // them.
                if (list.Count > 1)
                {
                    foreach (var exoFileModel in list)
                    {
                        sampleCount += exoFileModel.DataSetNumber;
                        instrumentSerialNoList.AddRange(exoFileModel.InstrumentSerialNoList);
                        filePathList += exoFileModel.FilePath;
                        if (list.IndexOf(exoFileModel) != list.Count - 1)
                        {
                            filePathList += ",";
                        }
                    }
                    return new ExoFileModel()
                    {
                        DataSetNumber = sampleCount,
                        StartTime = list[0].StartTime,
                        StartDateWithoutTime = GetStartDateWithOutTime(list[0].StartTime),
                        EndTime = list[list.Count - 1].EndTime,
                        EndDateWithoutTime = GetEndDateWithoutTime(list[list.Count - 1].EndTime),
                        FileName = fileName,
                        FilePath = filePathList,
                        SiteName = list[0].SiteName,
                        FileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName),
                        InstrumentName = list[0].InstrumentName,
                        InstrumentSerialNoList = instrumentSerialNoList
                    };
                }
                if (list.Count == 1)
                {
                    // A single companion CSV is used as it is; its FileName is already the .bin
                    // name because that name was passed in.
                    return list[0];
                }
            }
            return null;
        }
        private ExoFileModel GetExoDataFromCsv(string filePath, string fileName)
        {
            var fileLines = System.IO.File.ReadAllLines(filePath);
            if (fileLines.Any() && fileLines.Length > 8)
            {
                string exoStartDate = string.Empty;
                string exoSiteName = string.Empty;
                string exoEndDate = string.Empty;
                if (!string.IsNullOrWhiteSpace(fileLines[8]))
                {
                    // Columns 0 and 1 of the first data row are the date and time, joined with two
                    // spaces so they match dateFormats; column 3 is the site name.
                    exoStartDate = fileLines[8].Split(',')[0] + "  " + fileLines[8].Split(',')[1];
                    exoSiteName = fileLines[8].Split(',')[3];
                }
                if (!string.IsNullOrWhiteSpace(fileLines[fileLines.Count() - 1]))
                {
                    // The last line gives the end time the same way; a blank last line leaves it
                    // empty.
                    exoEndDate = fileLines[fileLines.Count() - 1].Split(',')[0] + "  " + fileLines[fileLines.Count() - 1].Split(',')[1];
                }
                // Everything after the first 8 lines counts as a sample, so a 20-line file gives
                // 12.
                int sampleCount = fileLines.Count() - 8;

                string InstrumentName = string.Empty;
                if (!string.IsNullOrWhiteSpace(fileLines[5]))
                {
                    InstrumentName = fileLines[5].Split(',')[4];
                }
                List<string> instrumentSerialNoList = null;
                int countOfColumnHasInstrumentSerialNoList = 0;
                if (!string.IsNullOrWhiteSpace(fileLines[6]))
                {
                    countOfColumnHasInstrumentSerialNoList = fileLines[6].Split(',').Length;
                }
                instrumentSerialNoList = new List<string>();
                for (int i = 0; i < countOfColumnHasInstrumentSerialNoList; i++)
                {
                    var instrumentsNoList = fileLines[6].Split(',')[i];
                    if (!string.IsNullOrWhiteSpace(instrumentsNoList) && !instrumentsNoList.StartsWith("SENSOR", StringComparison.InvariantCultureIgnoreCase))
                    {
                        instrumentSerialNoList.Add(instrumentsNoList);
                    }
                }
                return new ExoFileModel()
                {
                    DataSetNumber = sampleCount,
                    StartTime = exoStartDate,
                    StartDateWithoutTime = GetStartDateWithOutTime(exoStartDate),
                    EndTime = exoEndDate,
                    EndDateWithoutTime = GetEndDateWithoutTime(exoEndDate),
                    FileName = fileName,
                    FilePath = filePath,
                    SiteName = exoSiteName,
                    FileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName),
                    InstrumentName = InstrumentName,
                    InstrumentSerialNoList = instrumentSerialNoList
                };
            }
            return null;
        }
        /// <summary>
        /// Turns a "MM-dd-yyyy  hh:mm:ss tt" or "MM/dd/yyyy  hh:mm:ss tt" value into "yyyy-MM-dd".
        /// Blank input gives null, and text matching neither format makes ParseExact throw
        /// FormatException.
        /// </summary>
        private string GetEndDateWithoutTime(string endDate)
        {
            return !string.IsNullOrWhiteSpace(endDate) ? DateTime.ParseExact(endDate, dateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None).ToString("yyyy-MM-dd") : null;
        }

        private string GetStartDateWithOutTime(string startDate)
        {
            return !string.IsNullOrWhiteSpace(startDate) ? DateTime.ParseExact(startDate, dateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None).ToString("yyyy-MM-dd") : null;
        }

        /// <summary>
        /// Each serial number not yet stored for this file name is collected and saved in a single
        /// batch.
        /// </summary>
        private void SaveSerialNumberInDb(List<string> instrumentSerialNoList, string fileNameWithoutExtension)
        {
            var saveSerialNumberInDb = new List<InstrumentSerialNoModel>();
            foreach (var instrumentsNoList in instrumentSerialNoList)
            {
                if (!DBController.Instance.IsInstrumentSerialNoExists(instrumentsNoList, fileNameWithoutExtension))
                {
                    saveSerialNumberInDb.Add(new InstrumentSerialNoModel()
                    {
                        InstrumentSerialNo = instrumentsNoList,
                        FileNameWithoutExtension = fileNameWithoutExtension,
                    });
                }
            }
            if (saveSerialNumberInDb.Any())
            {
                DBController.Instance.SaveAllInstrumentSerialNo(saveSerialNumberInDb);
            }
        }

        private List<ExoFileModel> GetExoFileDataFromDb() => DBController.Instance.GetAllExoFileList();

        /// <summary>
        /// Database rows whose file name was not found in the latest scan are deleted from the
        /// database; the rest are returned newest first by StartTime. If either source is null, an
        /// empty collection is returned.
        /// </summary>
        private ObservableCollection<ExoFileModel> GetValidExoFileData()
        {

            var exoFiles = new List<ExoFileModel>();
            var exoFilesFromDb = GetExoFileDataFromDb();
            if (exoFilesFromDb != null && _exoFileModels != null)
            {
                foreach (var exoFile in exoFilesFromDb)
                {
                    if (_exoFileModels.Any(q => q.FileName == exoFile.FileName))
                    {
                        exoFiles.Add(exoFile);
                        continue;
                    }
                    DBController.Instance.DeleteRecordedData(exoFile);                        
                }
            }
            // A StartTime that DateTime.TryParse cannot read sorts as DateTime.MaxValue, so such
            // rows come first.
            return new ObservableCollection<ExoFileModel>(exoFiles.OrderByDescending(e => DateTime.TryParse(e.StartTime, out DateTime date) ? date : DateTime.MaxValue));
        }

        /// <summary>
        /// Ignored while selection mode is already on. Otherwise it enters selection mode, clears
        /// every earlier selection, then selects only the pressed item.
        /// </summary>
        private void OnLongPressed(ExoFileModel exoFileModel)
        {
            if (_isSelectionVisible)
            {
                return;
            }
            ShowNavigationBar = false;
            IsSelectionVisible = true;
            IsSelectAll = false;
            OnDeselectAllExecuted();
            exoFileModel.IsSelected = true;
        }

        private void OnSelectAllExecuted()
        {
            if (!IsSelectAll)
            {
                // All is used only for its side effect: each assignment returns true, so every
                // item is visited and selected.
                ListDeviceFileData.All(c => c.IsSelected = true);
                IsSelectAll = !IsSelectAll;
                return;
            }
            // A second press, with everything selected, clears all selections and leaves selection
            // mode.
            OnDeselectAllExecuted();
            IsSelectionVisible = false;
            ShowNavigationBar = true;
        }
        public void OnDeselectAllExecuted()
        {
            foreach (var item in ListDeviceFileData.Where(c => c.IsSelected))
            {
                item.IsSelected = false;
            }
        }

        /// <summary>
        /// Recounts the selected items and keeps IsSelectAll in step. With 5 files, deselecting one
        /// while IsSelectAll is true gives 4 and clears it, and selecting the fifth again sets it.
        /// An empty list also sets it, since 0 equals 0.
        /// </summary>
        public void CheckSelectionChanged()
        {
            SelectedCount = ListDeviceFileData.Count(e => e.IsSelected);
            if (SelectedCount != ListRecordedCount && IsSelectAll)
            {
                IsSelectAll = false;
                return;
            }
            if (SelectedCount == ListRecordedCount)
            {
                IsSelectAll = true;
            }
        }

        public void DeleteSelectedFiles()
        {   
            // Iterates over a copy so that items can be removed from ListDeviceFileData inside the
            // loop.
            foreach(var item in ListDeviceFileData.Where(l=>l.IsSelected).ToList())
            {
                bool isDelete;
                try
                {
                    isDelete = DependencyService.Get<IDeleteService>().DeleteFileFromDownload(item.FileName, "Data Management");
                    if(item.FileName.EndsWith(".bin", StringComparison.InvariantCultureIgnoreCase) && isDelete)
                    {
                        // For a .bin file, its "name.bin.csv" companion and its bin header rows
                        // are also removed, but only if the .bin file itself was deleted.
                        DependencyService.Get<IDeleteService>().DeleteFileFromDownload(item.FileNameWithoutExtension + ".bin" + ".csv", "Data Management");
                        DBController.Instance.DeleteBinDataHeader(item.FileName);
                    }
                }
                catch(UnauthorizedAccessException exception)
                {
                    DependencyService.Get<IMessage>().ShowToastMessage(exception.Message);
                    // An access error stops the whole loop, so later selected files are left
                    // untouched.
                    break;
                }
                catch(IOException exception)
                {
                    DependencyService.Get<IMessage>().ShowToastMessage(exception.Message);
                    // Other IO errors skip only this file, and its database row is kept.
                    continue;
                }
                // The database row is removed even when the delete service returned false, but the
                // item leaves the list only when the file was actually deleted.
                DBController.Instance.DeleteRecordedData(item);
                if (ListDeviceFileData.Contains(item) && isDelete)
                {
                    ListDeviceFileData.Remove(item);
                }
            }
            IsSelectionVisible = false;
            ShowNavigationBar = true;
        }
        /// <summary>
        /// Rebuilds the list on a worker thread and shows an alert when no files remain.
        /// </summary>
        public async Task UpdateListItemSource()
        {
            await Task.Run(() =>
            {
                if (_fetchRecordedDataTask != null && _fetchRecordedDataTask.IsCompleted)
                {
                    ListDeviceFileData = GetValidExoFileData();
                    if(ListDeviceFileData == null || ListDeviceFileData.Count == 0)
                    {
                        UIMessageController.DisplayAlert("ALERT", "No imported or recorded files available at this time.", "OK");
                    }
                }
            });
        }
        /// <summary>
        /// Keeps the navigation bar hidden when the page returns while still in selection mode.
        /// </summary>
        public async Task OnAppearingAsync()
        {
            if (IsSelectionVisible)
            {
                ShowNavigationBar = false;
            }
            await UpdateListItemSource();
        }
    }
}
