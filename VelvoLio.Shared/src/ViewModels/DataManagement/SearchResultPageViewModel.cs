/*
 * Drives a page that lists stored files matching search criteria, lets the user select them and
 * deletes the selected ones. Initialize must run first: it stores the raw criteria, queries the
 * database through the shared DBController with cleaned-up values, fills ExoFileResultData and
 * builds the FormattedSearchMessage that echoes the criteria back. A long press on an item
 * switches into selection mode. From there, SelectAllCommand toggles between all and none, and the
 * view calls CheckSelectionChanged so SelectedCount and IsSelectAll follow the items' IsSelected
 * flags. DeleteSelectedFiles removes files from storage and database, then leaves selection mode.
 */
using VelvoLio.Common;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Interface;
using VelvoLio.Interfaces;
using VelvoLio.Models;
using VelvoLio.Shared.ViewModels.Helpers;
using MvvmHelpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace VelvoLio.Shared.ViewModels.DataManagement
{
    public class SearchResultPageViewModel : VMBase
    {
        /// <summary>
        /// Date criteria equal to this text count as "not set" and are left out of the filter
        /// message.
        /// </summary>
        const string _datePlaceholder = "dd/mm/yyyy";
        /// <summary>
        /// Recreated on every GetFilterMessage call, so ValidateAddFilterMessage always appends to
        /// the message being built.
        /// </summary>
        FormattedStringBuilder _formattedStringBuilder;
        bool _isSelectAll;
        /// <summary>
        /// Criteria as passed to Initialize, before trimming, so the message shows what the user
        /// typed.
        /// </summary>
        string _fileName, _siteName, _instrumentSerialNumber, _instrumentName, _startDate, _endDate;
        FormattedString _formattedSearchMessage;
        int _fileCount;
        ObservableCollection<ExoFileModel> _exoFileResultData;
        bool _showNavigationBar = true;
        bool _isSelectionVisible;
        bool _isProgressVisible;
        int _selectedCount;

        public ICommand LongPressedCommand { get; private set; }
        public ICommand SelectAllCommand { get; private set; }
        public FormattedString FormattedSearchMessage
        {
            get => _formattedSearchMessage;
            set
            {
                _formattedSearchMessage = value;
                OnPropertyChanged(nameof(FormattedSearchMessage));
            }
        }
        /// <summary>
        /// Computed on each read with no backing field, so Initialize raises its change
        /// notification by hand after replacing the collection; it reads 0 before Initialize.
        /// </summary>
        public int FileCount => ExoFileResultData?.Count() ?? 0;
        public ObservableCollection<ExoFileModel> ExoFileResultData
        {
            get => _exoFileResultData;
            set
            {
                _exoFileResultData = value;
                OnPropertyChanged(nameof(ExoFileResultData));
            }
        }
        public bool IsSelectionVisible
        {
            get => _isSelectionVisible;
            set
            {
                _isSelectionVisible = value;
                OnPropertyChanged(nameof(IsSelectionVisible));
            }
        }
        public bool IsProgressVisible
        {
            get => _isProgressVisible;
            set
            {
                _isProgressVisible = value;
                OnPropertyChanged(nameof(IsProgressVisible));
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

        public bool ShowNavigationBar
        {
            get => _showNavigationBar;
            set
            {
                _showNavigationBar = value;
                OnPropertyChanged(nameof(ShowNavigationBar));
            }
        }

        public SearchResultPageViewModel()
        {
            LongPressedCommand = new Command<ExoFileModel>(OnLongPressed);
            SelectAllCommand = new Command(OnSelectAllExecuted);
        }
        public void UpdateFilterMessage()
        {
            // Replacing the whole FormattedString raises one change notification for the bound
            // label.
            FormattedSearchMessage = GetFilterMessage().Build();
        }
        /// <summary>
        /// Each non-blank text criterion adds a label span and a quoted value span, and date
        /// criteria are added when they differ from the placeholder. Adjacent pairs that are both
        /// present get an "and/ or " span between them, e.g. file name "a" and site name "b" with
        /// both dates unset give: File name "a" and/ or Site name "b".
        /// </summary>
        FormattedStringBuilder GetFilterMessage()
        {
            _formattedStringBuilder = new FormattedStringBuilder();
            ValidateAddFilterMessage(_fileName, "File name ");
            if (!string.IsNullOrWhiteSpace(_fileName) && !string.IsNullOrWhiteSpace(_siteName))
            {
                _formattedStringBuilder.Span("and/ or ", "SearchLabelStyle");
            }
            ValidateAddFilterMessage(_siteName, "Site name ");
            if (!string.IsNullOrWhiteSpace(_instrumentSerialNumber) && !string.IsNullOrWhiteSpace(_siteName))
            {
                _formattedStringBuilder.Span("and/ or ", "SearchLabelStyle");
            }
            ValidateAddFilterMessage(_instrumentSerialNumber, "Instrument serial number ");
            if (!string.IsNullOrWhiteSpace(_instrumentSerialNumber) && !string.IsNullOrWhiteSpace(_instrumentName))
            {
                _formattedStringBuilder.Span("and/ or ", "SearchLabelStyle");
            }
            ValidateAddFilterMessage(_instrumentName, "Instrument name ");
            if (!string.IsNullOrWhiteSpace(_instrumentName) && _startDate != _datePlaceholder)
            {
                _formattedStringBuilder.Span("and/ or ", "SearchLabelStyle");
            }
            if (_startDate != _datePlaceholder)
            {
                _formattedStringBuilder.Span("Start date ", "SearchLabelStyle");
                _formattedStringBuilder.Span("\"" + _startDate + "\"", "SearchKeyLabelStyle");
            }
            if (_startDate != _datePlaceholder && _endDate != _datePlaceholder)
            {
                _formattedStringBuilder.Span("and/ or ", "SearchLabelStyle");
            }
            if (_endDate != _datePlaceholder)
            {
                _formattedStringBuilder.Span("End date ", "SearchLabelStyle");
                _formattedStringBuilder.Span("\"" + _endDate + "\"", "SearchKeyLabelStyle");
            }
            return _formattedStringBuilder;
        }

        /// <summary>
        /// Blank or whitespace-only values add nothing, so unused criteria leave no label behind.
        /// </summary>
        void ValidateAddFilterMessage(string value, string title)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                _formattedStringBuilder.Span(title, "SearchLabelStyle");
                _formattedStringBuilder.Span("\"" + value + "\"", "SearchKeyLabelStyle");
            }
        }

        /// <summary>
        /// The text arguments must not be null, since each one is trimmed before the query.
        /// </summary>
        public void Initialize(string fileName, string siteName,string instrumentSerialNumber, string instrumentName, string startDate, string endDate)
        {
            // Leading and trailing spaces, asterisks, dots and single quotes are stripped from the
            // text criteria for the query only; the dates are passed through unchanged.
            char[] trimChars = new char[] { ' ', '*', '.', '\'' };
            _fileName = fileName;
            _siteName = siteName;
            _instrumentSerialNumber = instrumentSerialNumber;
            _instrumentName = instrumentName;
            _startDate = startDate;
            _endDate = endDate;
            // Newest StartTime first. A StartTime that does not parse is sorted as
            // DateTime.MaxValue, so such items come before every dated one, e.g. "garbage",
            // "2021-03-01", "2020-01-01" in that order.
            ExoFileResultData = new ObservableCollection<ExoFileModel>(DBController.Instance.GetAllExoFileListBasedOnFilter(fileName.Trim(trimChars), siteName.Trim(trimChars),startDate, endDate, instrumentSerialNumber.Trim(trimChars),instrumentName.Trim(trimChars)).OrderByDescending(q => DateTime.TryParse(q.StartTime, out DateTime dateEndTime) ? dateEndTime : DateTime.MaxValue));

            OnPropertyChanged(nameof(FileCount));
            UpdateFilterMessage();
        }
        /// <summary>
        /// Ignored while selection mode is already on. Otherwise it hides the navigation bar,
        /// clears any leftover selection and selects only the pressed item.
        /// </summary>
        void OnLongPressed(ExoFileModel exoFileModel)
        {
            if (IsSelectionVisible)
                return;
            ShowNavigationBar = false;
            IsSelectionVisible = true;
            IsSelectAll = false;
            OnDeselectAllExecuted();
            exoFileModel.IsSelected = true;
        }

        /// <summary>
        /// Acts as a toggle. When everything is already selected, it deselects all and leaves
        /// selection mode. Otherwise it selects every item and sets IsSelectAll.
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
            // The assignment inside the lambda evaluates to true, so All visits and selects every
            // item.
            ExoFileResultData.All(c => c.IsSelected = true);
            IsSelectAll = !IsSelectAll;
        }
        public void OnDeselectAllExecuted()
        {
            foreach (var item in ExoFileResultData.Where(c => c.IsSelected))
            {
                item.IsSelected = false;
            }
        }
        /// <summary>
        /// Meant to be called by the view after an item's IsSelected changes. It recounts the
        /// selection and drops IsSelectAll as soon as one item is unselected.
        /// </summary>
        public void CheckSelectionChanged()
        {
            SelectedCount = ExoFileResultData.Count(e => e.IsSelected);

            if (SelectedCount != FileCount && IsSelectAll)
                IsSelectAll = false;
        }

        public void DeleteSelectedFiles()
        {
            // Iterates over a ToList snapshot because matching items are removed from
            // ExoFileResultData inside the loop.
            foreach (var selectedItem in ExoFileResultData.Where(l => l.IsSelected).ToList())
            {
                bool result;
                try
                {
                    result = DependencyService.Get<IDeleteService>().DeleteFileFromDownload(selectedItem.FileName, "Data Management");
                    // For a ".bin" file that was deleted, the companion "<name>.bin.csv" export
                    // and its bin data header row are removed too.
                    if (selectedItem.FileName.EndsWith(".bin", StringComparison.InvariantCultureIgnoreCase) && result)
                    {
                        DependencyService.Get<IDeleteService>().DeleteFileFromDownload(selectedItem.FileNameWithoutExtension + ".bin.csv", "Data Management");
                        DBController.Instance.DeleteBinDataHeader(selectedItem.FileName);
                    }
                }
                catch (UnauthorizedAccessException exception)
                {
                    DependencyService.Get<IMessage>().ShowToastMessage(exception.Message);
                    // An access error stops the whole loop, so the remaining selected items are
                    // kept untouched.
                    break;
                }
                catch (System.IO.IOException exception)
                {
                    DependencyService.Get<IMessage>().ShowToastMessage(exception.Message);
                    // Any other I/O error skips only this item; its database record is not
                    // deleted.
                    continue;
                }

                // Runs whenever no exception was thrown, even if the delete service returned
                // false. The list entry is removed only when the file deletion succeeded.
                DBController.Instance.DeleteRecordedData(selectedItem);

                if (ExoFileResultData.Contains(selectedItem) && result)
                    ExoFileResultData.Remove(selectedItem);
            }
            // Selection mode ends even if the loop stopped early.
            IsSelectionVisible = false;
            ShowNavigationBar = true;
        }
    }
}
