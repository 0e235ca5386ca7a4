/*
 * View model for a list of sites that either shows every site from the database, most recently
 * modified first, or a filtered result set with a formatted message describing the search terms. A
 * long press enters selection mode with only the pressed site selected. The select-all command
 * switches between selecting every site and leaving selection mode. CheckSelectionChanged keeps
 * SelectedCount and IsSelectAll in line with each item's IsSelected flag. DeleteSelectedSites
 * removes selected sites from the database and from the bound collection, then leaves selection
 * mode, and the filter message is built from the terms Initialize stores.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using VelvoLio.Controllers.Database;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Localization.Resx;
using VelvoLio.Models.DatabaseModels;
using VelvoLio.Shared.ViewModels.Helpers;
using Xamarin.Forms;

namespace VelvoLio.Shared.ViewModels.SiteManagement
{   
    public class SitesLandingPageViewModel : VMBase
    {
        private string _currentLocation;
        private FormattedString _formattedSearchMessage;
        private FormattedStringBuilder _formattedStringBuilder;
        private bool _isSearchMessageVisible;
        private bool _isSelectAll;
        private bool _isSelectionVisible;
        private ObservableCollection<Site> _listSites;
        private int _selectedCount;
        private string _siteDescription;
        private string _siteName;
        private string _siteSubTitle;
        private bool _showNavigationBar = true;

        public SitesLandingPageViewModel(
            bool IsFilterMode,
            string SiteName = null,
            string SiteDesc = null)
        {
            // In filter mode Initialize runs before the subtitle is set so that SiteCount reflects
            // the filtered list; three matches give "3 sites". Outside filter mode no subtitle is
            // assigned.
            if (IsFilterMode)
            {
                Title = "Results";
                Initialize(SiteName, SiteDesc);
                IsSearchMessageVisible = true;
                SiteSubTitle = $"{SiteCount} sites";
            }
            else
            {
                Title = BralevoResources.Site_SITEMANAGEMENT;
                LoadAllSitesfromDB();
            }

            // commands
            LongPressedCommand = new Command<Site>(OnLongPressed);
            SelectAllCommand = new Command(OnSelectAllExecuted);
        }

        #region Propety

        public string CurrentLocation
        {
            get => _currentLocation;
            set
            {
                _currentLocation = value;
                OnPropertyChanged(nameof(CurrentLocation));
            }
        }

        public FormattedString FormattedSearchMessage
        {
            get => _formattedSearchMessage;
            set
            {
                _formattedSearchMessage = value;
                OnPropertyChanged(nameof(FormattedSearchMessage));
            }
        }
        public bool IsSearchMessageVisible
        {
            get => _isSearchMessageVisible;
            set
            {
                _isSearchMessageVisible = value;
                OnPropertyChanged(nameof(IsSearchMessageVisible));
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
        public bool IsSelectionVisible
        {
            get => _isSelectionVisible;
            set
            {
                _isSelectionVisible = value;
                OnPropertyChanged(nameof(IsSelectionVisible));
            }
        }
        public string SiteSubTitle
        {
            get => _siteSubTitle;
            set
            {
                _siteSubTitle = value;
                OnPropertyChanged(nameof(SiteSubTitle));
            }
        }
        public ObservableCollection<Site> ListSites
        {
            get => _listSites;
            set
            {
                _listSites = value;
                OnPropertyChanged(nameof(ListSites));
            }
        }

        public ICommand LongPressedCommand { get; private set; }

        public ICommand SelectAllCommand { get; private set; }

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

        /// <summary>
        /// Computed from ListSites with no setter, so a change has to be announced by hand; a null
        /// list counts as 0.
        /// </summary>
        public int SiteCount
        {
            get
            {
                if (ListSites == null)
                    return 0;
                return ListSites.Count();
            }
        }

        #endregion
        /// <summary>
        /// ListSites must be set before this is called. With five sites all selected, IsSelectAll
        /// becomes true; deselecting one gives 4 != 5 while IsSelectAll is true, so it turns false.
        /// An empty list gives 0 == 0 and sets IsSelectAll to true.
        /// </summary>
        public void CheckSelectionChanged()
        {
            SelectedCount = ListSites.Count(e => e.IsSelected);

            if (SelectedCount != SiteCount && IsSelectAll)
            {
                IsSelectAll = false;
            }
            else if (SelectedCount == SiteCount)
            {
                IsSelectAll = true;
            }
        }

        public void Initialize(string siteName, string siteDescription)
        {
            // Trim only strips these characters from the ends, so "*abc." is queried as "abc"
            // while the message still shows the untrimmed text stored below; null terms are
            // queried as empty strings.
            char[] trimchars = new char[] { ' ', '*', '.', '\''};
            _siteName = siteName;
            _siteDescription = siteDescription;
            ListSites = new ObservableCollection<Site>(
                DBController.Instance.GetAllSiteListBasedOnFilter(
                   (siteName ?? string.Empty).Trim(trimchars),
                   (siteDescription ?? string.Empty).Trim(trimchars)));

            // SiteCount depends on the replaced list, so its change is raised explicitly for
            // bindings.
            OnPropertyChanged($"SiteCount");

            UpdateFilterMessage();
        }
        public void LoadAllSitesfromDB()
        {
            // Unlike Initialize, this neither raises SiteCount nor sets SiteSubTitle.
            ListSites = new ObservableCollection<Site>(
                GetSiteListFromDB().OrderByDescending(
                    i => i.SiteModifiedDate));
        }

        public void OnDeselectAllExecuted()
        {
            foreach (var s in ListSites.Where(c => c.IsSelected))
            {
                s.IsSelected = false;
            }
        }

        public void UpdateFilterMessage()
        {
            FormattedSearchMessage = GetFilterMessage().Build();
        }

        internal void DeleteSelectedSites()
        {
            // The selection is copied with ToList so that removing items from ListSites does not
            // alter the sequence being enumerated; each site is deleted from the database before
            // it leaves the collection.
            foreach (var site in ListSites.Where(l => l.IsSelected).ToList())
            {
                DBController.Instance.DeleteSite(site);
                if (ListSites.Contains(site))
                    ListSites.Remove(site);
            }

            IsSelectionVisible = false;
            ShowNavigationBar = true;
        }

        private FormattedStringBuilder GetFilterMessage()
        {
            // A fresh builder is assigned on every call, because ValidateAddFilterMessage appends
            // to this field. With name "abc" and description "x" the result reads Site name "abc"
            // and/ or Site Description "x".
            _formattedStringBuilder = new FormattedStringBuilder();
            ValidateAddFilterMessage(_siteName, "Site name ");

            // in 'AND' case, show message if both of these are not empty
            var isBothFieldAreSet = !string.IsNullOrWhiteSpace(_siteName) && !string.IsNullOrWhiteSpace(_siteDescription);

            if (isBothFieldAreSet)
                _formattedStringBuilder.Span("and/ or ", "SearchLabelStyle");

            ValidateAddFilterMessage(_siteDescription, "Site Description ");

            return _formattedStringBuilder;
        }
        private IEnumerable<Site> GetSiteListFromDB()
        {
            return DatabaseController.Instance.GetItems<Site>();
        }

        private void OnLongPressed(Site site)
        {
            // A second long press while already selecting is ignored, so the current selection is
            // kept.
            if(IsSelectionVisible)
                return;
            ShowNavigationBar = false;
            IsSelectionVisible = true;
            IsSelectAll = false;
            // Earlier selections are cleared so only the pressed site is selected; the following
            // count check sets SelectedCount to 1, and IsSelectAll becomes true only when the list
            // holds a single site.
            OnDeselectAllExecuted();
            site.IsSelected = true;
            CheckSelectionChanged();
        }
        private void OnSelectAllExecuted()
        {
            if (ListSites != null && !IsSelectAll)
            {
                // All is used only for its side effect: the lambda's assignment yields true for
                // each item, so every site is visited and selected.
                ListSites.All(c => { return c.IsSelected = true;});
                IsSelectAll = !IsSelectAll;
            }
            else
            {
                // Also taken when every site is already selected, so a second press clears the
                // whole selection and exits selection mode instead of only unticking items.
                OnDeselectAllExecuted();
                IsSelectionVisible = false;
                ShowNavigationBar = true;
            }
        }
        private void ValidateAddFilterMessage(string value, string title)
        {
            // Blank or whitespace values add nothing, so with only a description the message
            // starts at "Site Description ".
            if (!string.IsNullOrWhiteSpace(value))
            {
                _formattedStringBuilder.Span(title, "SearchLabelStyle");
                _formattedStringBuilder.Span($"\"{value}\"", "SearchKeyLabelStyle");
            }
        }
    }
}
