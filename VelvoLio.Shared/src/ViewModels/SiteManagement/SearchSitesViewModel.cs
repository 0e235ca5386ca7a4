/*
 * Holds the filter inputs of a site search page as bindable properties that raise change
 * notifications, plus an observable collection for matching sites. ApplyFilter only checks that a
 * filter was given and does no filtering itself.
 */
using System;
using System.Collections.ObjectModel;
using VelvoLio.Controller.Functionality;
using VelvoLio.Localization;
using VelvoLio.Models.DatabaseModels;

namespace VelvoLio.Shared.ViewModels.SiteManagement
{
    public class SearchSitesViewModel : VMBase
    {
        #region Private Fields

        private ObservableCollection<Site> _searchSiteData;
        /// <summary>
        /// Name and description start empty rather than null, while the location starts null.
        /// </summary>
        private string _siteDescription = string.Empty;
        private string _siteLocation;
        private string _siteName = string.Empty;
        #endregion

        #region Public Properties

            public SearchSitesViewModel()
        {
        }

        public ObservableCollection<Site> SearchSiteData
        {
            get => _searchSiteData;
            set
            {
                _searchSiteData = value;
                OnPropertyChanged("SearchSiteData");
            }
        }

        public string SiteDescription
        {
            get => _siteDescription;
            set
            {
                _siteDescription = value;
                OnPropertyChanged("SiteDescription");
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

        public string SiteLocation
        {
            get => _siteLocation;
            set
            {
                _siteLocation = value;
                OnPropertyChanged("SiteLocation");
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// A whitespace-only name or description counts as empty. When both are blank, the method
        /// shows the alert and returns false; otherwise it returns true. SiteLocation is not
        /// considered, so a location alone does not pass.
        /// </summary>
        public bool ApplyFilter()
        {
            if(String.IsNullOrWhiteSpace(SiteName) && String.IsNullOrWhiteSpace(SiteDescription))
            {
                UIMessageController.DisplayCustomAlert("Please select any filter options");
                return false;
            }

            return true;
        }
        #endregion
    }
}
