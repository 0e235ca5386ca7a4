/*
 * Holds the search filters for recorded files as bindable properties, plus a bindable slot for the
 * matching files. The date range starts as the last month, in MM-dd-yyyy text. ApplyFilter only
 * checks that at least one filter has a value; with the default dates set, it returns true unless
 * the user clears both dates and leaves the other fields blank.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using VelvoLio.Controller.Functionality;
using VelvoLio.Models;

namespace VelvoLio.Shared.ViewModels.DataManagement
{
    public class SearchRecordedViewModel : VMBase
    {
        private string _fileName;
        private string _siteName;
        private string _instrumentSerialNumber;
        private string _instrumentName;
        private string _startDate;
        private string _endDate;
        private ObservableCollection<ExoFileModel> _exoFileResultData;

        public string FileName
        {
            get => _fileName;
            set
            {
                _fileName = value;
                OnPropertyChanged("FileName");
            }
        }
        public string SiteName
        {
            get => _siteName;
            set
            {
                _siteName = value;
                OnPropertyChanged("SiteName");
            }
        }
        public string InstrumentSerialNumber
        {
            get => _instrumentSerialNumber;
            set
            {
                _instrumentSerialNumber = value;
                OnPropertyChanged("InstrumentSerialNumber");
            }
        }
        public string InstrumentName
        {
            get => _instrumentName;
            set
            {
                _instrumentName = value;
                OnPropertyChanged("InstrumentName");
            }
        }
        public string StartDate
        {
            get => _startDate;
            set
            {
                _startDate = value;
                OnPropertyChanged("StartDate");
            }
        }
        public string EndDate
        {
            get => _endDate;
            set
            {
                _endDate = value;
                OnPropertyChanged("EndDate");
            }
        }

        public ObservableCollection<ExoFileModel> ExoFileResultData
        {
            get => _exoFileResultData;
            set
            {
                _exoFileResultData = value;
                OnPropertyChanged("ExoFileResultData");
            }
        }
        /// <summary>
        /// Returns true when any filter field has non-blank text; otherwise it shows a custom alert
        /// and returns false.
        /// </summary>
        public bool ApplyFilter()
        {
            if (!string.IsNullOrWhiteSpace(FileName) || !string.IsNullOrWhiteSpace(SiteName) || !string.IsNullOrWhiteSpace(InstrumentSerialNumber) || !string.IsNullOrWhiteSpace(InstrumentName) || !string.IsNullOrWhiteSpace(StartDate) || !string.IsNullOrWhiteSpace(EndDate))
            {
                return true;
            }
            else
            {
                UIMessageController.DisplayCustomAlert("Please select any filter options");
                return false;
            }
        }

        /// <summary>
        /// Fields are set directly, so no change notifications are raised during construction.
        /// </summary>
        public SearchRecordedViewModel()
        {
            _fileName = string.Empty;
            _siteName = string.Empty;
            _instrumentSerialNumber = string.Empty;
            _instrumentName = string.Empty;
            // The start date defaults to one month before today and the end date to today, both at
            // date precision.
            _startDate = DateTime.Now.AddMonths(-1).Date.ToString("MM-dd-yyyy");
            _endDate = DateTime.Now.Date.ToString("MM-dd-yyyy");
        }
    }
}
