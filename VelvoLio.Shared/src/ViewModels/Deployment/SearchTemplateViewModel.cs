/*
 * Holds the text entered for three search filters (template name, site name and file prefix) plus
 * a bindable collection of template records, raising a change notification from each setter.
 * ApplyFilter is the gate for a search: it shows an alert and returns false when all three filters
 * are blank, and returns true otherwise, leaving the actual filtering to its caller.
 */
using System.Collections.ObjectModel;
using VelvoLio.Controller.Functionality;
using VelvoLio.Models;

namespace VelvoLio.Shared.ViewModels.Deployment
{
    /// <summary>
    /// SearchTemplateViewModel
    /// </summary>
    public class SearchTemplateViewModel : VMBase
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public SearchTemplateViewModel(bool IsFilterMode)
        {
        }

        #endregion Constructor

        #region Member

        private string _templateName = string.Empty;
        private string _siteName = string.Empty;
        private string _filePrefix = string.Empty;
        /// <summary>
        /// Starts as null and stays null until a caller assigns a collection.
        /// </summary>
        private ObservableCollection<CreateDeployTemplateModel> _searchTemplateData;

        #endregion Member

        #region Public Members

        /// <summary>
        /// Gets or sets the Template Name value
        /// </summary>
        public string TemplateName
        {
            get
            {
                return _templateName;
            }

            set
            {
                _templateName = value;
                // Notification is raised on every assignment, even when the value has not changed.
                OnPropertyChanged(nameof(TemplateName));
            }
        }

        /// <summary>
        /// Gets or sets the Site Name value
        /// </summary>
        public string SiteName
        {
            get
            {
                return _siteName;
            }

            set
            {
                _siteName = value;
                OnPropertyChanged(nameof(SiteName));
            }
        }

        /// <summary>
        /// Sets and gets the FilePrefix
        /// </summary>
        public string FilePrefix
        {
            get
            {
                return _filePrefix;
            }

            set
            {
                _filePrefix = value;
                OnPropertyChanged(nameof(FilePrefix));
            }
        }

        /// <summary>
        /// Sets and gets the create Deploy Template Full data
        /// </summary>
        public ObservableCollection<CreateDeployTemplateModel> SearchTemplateData
        {
            get
            {
                return _searchTemplateData;
            }

            set
            {
                _searchTemplateData = value;
                // The name is a string literal here, so renaming the property needs this text
                // changed too.
                OnPropertyChanged("SearchTemplateData");
            }
        }
        #endregion Public Members

        #region Public Methods

        /// <summary>
        /// Apply Filter Method
        /// </summary>
        public bool ApplyFilter()
        {
            // Whitespace counts as blank, so TemplateName "  " with empty SiteName and FilePrefix
            // still fails.
            if (string.IsNullOrWhiteSpace(TemplateName) && string.IsNullOrWhiteSpace(SiteName) && string.IsNullOrWhiteSpace(FilePrefix))
            {
                UIMessageController.DisplayCustomAlert("Please select any filter options");
                return false;
            }
            // One non-blank filter is enough; for example, SiteName "A" alone passes.
            return true;
        }

        #endregion Public Methods
    }
}
