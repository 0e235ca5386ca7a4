using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VelvoLio.Common;
using VelvoLio.Controller.Functionality;
using VelvoLio.Controllers;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models;
using VelvoLio.Shared.Pages.Deployment;
using VelvoLio.Shared.ViewModels.DataModels;
using VelvoLio.Shared.ViewModels.Helpers;
using Xamarin.Forms;

namespace VelvoLio.Shared.ViewModels.Deployment
{
    /// <summary>
    /// List of the saved deployment templates (all, or those matching a search), with selection,
    /// delete, and start/stop of the connected sonde's deployment.
    /// </summary>
    public class DeploymentTemplateListViewModel : VMBase
    {
        private readonly bool _isFilterMode;
        private readonly string _templateName;
        private readonly string _siteName;
        private readonly string _filePrefix;
        private ObservableCollection<CreateDeployTemplateModel> _listDeploymentTemplate;
        private FormattedString _formattedSearchMessage;
        private bool _isSelectAll;
        private bool _isSelectionVisible;
        private int _selectedCount;
        private bool _showNavigationBar = true;
        private string _templateSubTitle;
        private bool _isSondeAndStatusValid;
        private string _startStopButtonText = "Start Deployment";
        private SondeDeploymentStatus _deploymentStatus;
        private byte[] _sondeAddress;

        public DeploymentTemplateListViewModel(bool isFilterMode, string templateName, string siteName, string filePrefix)
        {
            _isFilterMode = isFilterMode;
            _templateName = templateName;
            _siteName = siteName;
            _filePrefix = filePrefix;
            Title = isFilterMode ? "Results" : "Deployment Templates";
            LoadTemplates();
            if (isFilterMode)
            {
                FormattedSearchMessage = GetFilterMessage().Build();
            }

            CreateTemplateCommand = new Command(async () => await PushPage(new DeploymentTemplateTabbedPage()));
            SearchTemplateCommand = new Command(async () => await PushPage(new SearchTemplatePage(_isFilterMode)));
            LongPressedCommand = new Command<CreateDeployTemplateModel>(OnLongPressed);
            SelectAllCommand = new Command(OnSelectAllExecuted);
            StartStopDeploymentCommand = new Command(OnStartStopDeploymentExecuted);

            _ = RefreshDeploymentStatus();
        }

        #region Properties

        public ObservableCollection<CreateDeployTemplateModel> ListDeploymentTemplate
        {
            get => _listDeploymentTemplate;
            set
            {
                _listDeploymentTemplate = value;
                OnPropertyChanged(nameof(ListDeploymentTemplate));
            }
        }

        public bool IsTemplateAvailable => ListDeploymentTemplate != null && ListDeploymentTemplate.Count > 0;

        public FormattedString FormattedSearchMessage
        {
            get => _formattedSearchMessage;
            set
            {
                _formattedSearchMessage = value;
                OnPropertyChanged(nameof(FormattedSearchMessage));
            }
        }

        public bool IsSearchMessageVisible => _isFilterMode;

        public bool IsTemplateSubTitleVisible => _isFilterMode;

        public string TemplateSubTitle
        {
            get => _templateSubTitle;
            set
            {
                _templateSubTitle = value;
                OnPropertyChanged(nameof(TemplateSubTitle));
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

        public bool IsSondeAndStatusValid
        {
            get => _isSondeAndStatusValid;
            set
            {
                _isSondeAndStatusValid = value;
                OnPropertyChanged(nameof(IsSondeAndStatusValid));
            }
        }

        public string StartStopButtonText
        {
            get => _startStopButtonText;
            set
            {
                _startStopButtonText = value;
                OnPropertyChanged(nameof(StartStopButtonText));
            }
        }

        public ICommand CreateTemplateCommand { get; private set; }

        public ICommand SearchTemplateCommand { get; private set; }

        public ICommand LongPressedCommand { get; private set; }

        public ICommand SelectAllCommand { get; private set; }

        public ICommand StartStopDeploymentCommand { get; private set; }

        #endregion

        public void CheckSelectionChanged()
        {
            SelectedCount = ListDeploymentTemplate.Count(t => t.IsSelected);
            IsSelectAll = SelectedCount == ListDeploymentTemplate.Count;
        }

        public void DeleteSelectedFiles()
        {
            foreach (var template in ListDeploymentTemplate.Where(t => t.IsSelected).ToList())
            {
                DBController.Instance.DeleteDeploymentTemplate(template);
                ListDeploymentTemplate.Remove(template);
            }

            TemplateSubTitle = $"{ListDeploymentTemplate.Count} templates";
            IsSelectionVisible = false;
            ShowNavigationBar = true;
        }

        private void LoadTemplates()
        {
            var templates = _isFilterMode
                ? DBController.Instance.GetAllTemplateListBasedOnFilter(_templateName, _siteName, _filePrefix)
                : DBController.Instance.GetAllDeploymentTemplateList();
            ListDeploymentTemplate = new ObservableCollection<CreateDeployTemplateModel>(templates ?? Enumerable.Empty<CreateDeployTemplateModel>());
            TemplateSubTitle = $"{ListDeploymentTemplate.Count} templates";
        }

        /// <summary>
        /// "Template name "x" and/ or Site name "y" ...": only the filters that were given.
        /// </summary>
        private FormattedStringBuilder GetFilterMessage()
        {
            var builder = new FormattedStringBuilder();
            var isFirst = true;
            foreach (var filter in new[] { Tuple.Create("Template name ", _templateName), Tuple.Create("Site name ", _siteName), Tuple.Create("File prefix ", _filePrefix) })
            {
                if (string.IsNullOrWhiteSpace(filter.Item2))
                {
                    continue;
                }
                if (!isFirst)
                {
                    builder.Span("and/ or ", "SearchLabelStyle");
                }
                builder.Span(filter.Item1, "SearchLabelStyle");
                builder.Span($"\"{filter.Item2}\"", "SearchKeyLabelStyle");
                isFirst = false;
            }
            return builder;
        }

        private void OnLongPressed(CreateDeployTemplateModel template)
        {
            if (IsSelectionVisible)
            {
                return;
            }
            ShowNavigationBar = false;
            IsSelectionVisible = true;
            foreach (var item in ListDeploymentTemplate)
            {
                item.IsSelected = item == template;
            }
            CheckSelectionChanged();
        }

        /// <summary>
        /// Selects every template; when all are already selected it clears the selection and
        /// leaves selection mode.
        /// </summary>
        private void OnSelectAllExecuted()
        {
            var selectAll = !IsSelectAll;
            foreach (var item in ListDeploymentTemplate)
            {
                item.IsSelected = selectAll;
            }
            CheckSelectionChanged();
            if (!selectAll)
            {
                IsSelectionVisible = false;
                ShowNavigationBar = true;
            }
        }

        /// <summary>
        /// Reads the sonde's deployment status; the button is enabled only when a sonde answered.
        /// </summary>
        private async Task RefreshDeploymentStatus()
        {
            var network = ApplicationState.Instance.DeviceNetwork;
            if (!IsDeviceConnected || network == null || !AddressUtil.IsSondeAvailableInExoNetwork(network, out _sondeAddress))
            {
                IsSondeAndStatusValid = false;
                return;
            }

            _deploymentStatus = await Task.Run(() => DeploymentController.Instance.GetSondeDeploymentStatus(_sondeAddress));
            if (_deploymentStatus != SondeDeploymentStatus.Unknown)
            {
                ApplicationState.Instance.SetSondeDeploymentStatus(_deploymentStatus);
            }
            StartStopButtonText = _deploymentStatus == SondeDeploymentStatus.Started ? "Stop Deployment" : "Start Deployment";
            IsSondeAndStatusValid = _deploymentStatus != SondeDeploymentStatus.Unknown;
        }

        /// <summary>
        /// Stops a running deployment, otherwise starts one now with the template on the sonde,
        /// then reads the status back.
        /// </summary>
        private async void OnStartStopDeploymentExecuted()
        {
            IsLoading = true;
            try
            {
                var isStop = _deploymentStatus == SondeDeploymentStatus.Started;
                var isDone = isStop
                    ? await DeploymentController.Instance.StopDeployment(_sondeAddress)
                    : await DeploymentController.Instance.StartDeployment(_sondeAddress, DateTime.UtcNow);
                if (!isDone)
                {
                    UIMessageController.DisplayAlert("Deployment", isStop ? "Failed to Stop Deployment" : "Failed to Start Deployment", "OK");
                }
                await RefreshDeploymentStatus();
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
