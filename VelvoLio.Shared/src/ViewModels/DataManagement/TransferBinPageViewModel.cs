/*
 * Lists the ".bin" files found in the download area and lets the user select them, using the same
 * long-press and select-all pattern as the search results page. The constructor starts an
 * asynchronous load. For each file name it builds a FileImportDetailsModel, taking date and size
 * from the stored bin data header if there is one, else from the file on disk. The view calls
 * CheckSelectionChanged after an item's IsSelected changes so SelectedCount and IsSelectAll stay
 * in step.
 */
using VelvoLio.Common;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Interfaces;
using VelvoLio.Models.ResponseModels;
using MvvmHelpers;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Windows.Input;
using Xamarin.Forms;

namespace VelvoLio.Shared.ViewModels.DataManagement
{
    public class TransferBinPageViewModel : VMBase
    {
        bool _isSelectionVisible;
        bool _isSelectAll;
        int _selectedCount;
        bool _showNavigationBar = true;
        public bool ShowNavigationBar
        {
            get => _showNavigationBar;
            set
            {
                _showNavigationBar = value;
                OnPropertyChanged(nameof(ShowNavigationBar));
            }
        }
        public ICommand LongPressedCommand { get; private set; }
        public ICommand SelectAllCommand { get; private set; }
        public bool IsSelectionVisible
        {
            get => _isSelectionVisible;
            set
            {
                _isSelectionVisible = value;
                OnPropertyChanged(nameof(IsSelectionVisible));
            }
        }
        public bool IsSelectAll
        {
            get => _isSelectAll;
            set
            {
                _isSelectAll = value;
                OnPropertyChanged(nameof(IsSelectAll));
            }
        }
        public int SelectedCount
        {
            get => _selectedCount;
            set
            {
                _selectedCount = value;
                OnPropertyChanged(nameof(SelectedCount));
            }
        }
        public ObservableCollection<FileImportDetailsModel> DownloadedBinFiles { get; set; }
        /// <summary>
        /// Recomputed on every read from the current collection.
        /// </summary>
        int _binFilesCount => DownloadedBinFiles.Count();
        public TransferBinPageViewModel()
        {
            LongPressedCommand = new Command<FileImportDetailsModel>(OnLongPressed);
            SelectAllCommand = new Command(OnSelectAllExecuted);

            DownloadedBinFiles = new ObservableCollection<FileImportDetailsModel>();
            // Not awaited, so DownloadedBinFiles can still be empty when the constructor returns;
            // items appear later through collection-change notifications.
            GetBinFilesFromDownload();
        }
        async void GetBinFilesFromDownload()
        {
            List<string> files = await DependencyService.Get<IExport>().GetBinFilesFromDownload();
            // Cleared after the await, so a reload replaces the list instead of appending; a null
            // or empty result leaves the list empty.
            DownloadedBinFiles.Clear();

            if (files != null && files.Count > 0)
                foreach (string file in files)
                {
                    FileImportDetailsModel fileImportDetail = GetBinFileDetails(file);
                    if (fileImportDetail != null)
                        DownloadedBinFiles.Add(fileImportDetail);
                }
        }
        /// <summary>
        /// Always returns a model with FileName set. When neither a database header nor a file on
        /// disk is found, CreatedDate and FileSize keep their defaults.
        /// </summary>
        FileImportDetailsModel GetBinFileDetails(string fileName)
        {
            FileImportDetailsModel fileImportDetail = new FileImportDetailsModel();
            fileImportDetail.FileName = fileName;

            FileImportDetailsModel binDataHeaderFromDB = DBController.Instance.GetBinDataHeader(fileName);
            if (binDataHeaderFromDB != null)
            {
                fileImportDetail.CreatedDate = binDataHeaderFromDB.CreatedDate;
                fileImportDetail.FileSize = binDataHeaderFromDB.FileSize;
            }
            else
            {
                // Files are looked up under the "Data Management" root folder returned by the
                // export service.
                string filePath = DependencyService.Get<IExport>().RootFilePath("Data Management") + "/" + fileName;
                if (System.IO.File.Exists(filePath))
                {
                    FileInfo fileInfo = new FileInfo(filePath);
                    if (fileName != null && fileName.Length > 0)
                    {
                        // The creation time is formatted as MM/dd/yyyy with invariant culture,
                        // e.g. 5 March 2021 becomes "03/05/2021". The length is cast to int.
                        string createdDate = fileInfo.CreationTime.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                        fileImportDetail.CreatedDate = createdDate;
                        fileImportDetail.FileSize = (int)(fileInfo.Length);
                    }
                }
            }
            return fileImportDetail;
        }

        /// <summary>
        /// Ignored while selection mode is on. Otherwise it enters selection mode, clears other
        /// selections and selects the pressed file.
        /// </summary>
        void OnLongPressed(FileImportDetailsModel fileImport)
        {
            if (IsSelectionVisible)
                return;
            ShowNavigationBar = false;
            IsSelectionVisible = true;
            IsSelectAll = false;
            OnDeselectAllExecuted();
            fileImport.IsSelected = true;
        }

        /// <summary>
        /// Toggle: a second press while everything is selected deselects all and leaves selection
        /// mode.
        /// </summary>
        void OnSelectAllExecuted()
        {
            if (IsSelectAll)
            {
                OnDeselectAllExecuted();
                IsSelectionVisible = false;
                ShowNavigationBar = true;
                return;
            }
            // The assignment returns true, so All goes through every item and selects it.
            DownloadedBinFiles.All(c => c.IsSelected = true);
            IsSelectAll = !IsSelectAll;
        }

        public void OnDeselectAllExecuted()
        {
            foreach (var item in DownloadedBinFiles.Where(c => c.IsSelected))
            {
                item.IsSelected = false;
            }
        }
        /// <summary>
        /// Unlike the search page, this also turns IsSelectAll on when every file is selected by
        /// hand. With an empty list, 0 equals 0, so IsSelectAll becomes true.
        /// </summary>
        public void CheckSelectionChanged()
        {
            SelectedCount = DownloadedBinFiles.Count(e => e.IsSelected);

            if (SelectedCount != _binFilesCount && IsSelectAll)
                IsSelectAll = false;
            else if (SelectedCount == _binFilesCount)
                IsSelectAll = true;
        }
    }
}
