using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using VelvoLio.Common;
using VelvoLio.Controller.Functionality;
using VelvoLio.Controllers;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models;
using VelvoLio.Shared.Pages.Deployment;
using VelvoLio.Shared.ViewModels.DataModels;
using Xamarin.Forms;

namespace VelvoLio.Shared.ViewModels.Deployment
{
    /// <summary>
    /// BASIC tab of a deployment template: create, view or edit the template's name, logging
    /// interval, file prefix, site, user and description, and apply it to the connected sonde.
    /// </summary>
    public class BasicTemplateViewModel : VMBase
    {
        private readonly CreateDeployTemplateModel _model;
        private bool _isEditMode;
        private bool _isViewModeVisible;
        private string _templateName;
        private string _fileNamePrefix;
        private string _siteName;
        private string _userName;
        private string _templateDesc;
        private string _selectedHour = "00";
        private string _selectedMinute = "00";
        private string _selectedSecond = "00";
        private string _selectedMilliSecond = "000";
        private byte[] _sondeAddress;

        public BasicTemplateViewModel(CreateDeployTemplateModel model, bool isViewMode, bool isEditMode)
        {
            _model = model ?? new CreateDeployTemplateModel();
            _isEditMode = isEditMode;
            _isViewModeVisible = isViewMode;
            Title = isViewMode ? _model.TemplateName : (isEditMode ? "Edit Template" : "Create Template");

            HourList = Enumerable.Range(0, 24).Select(i => i.ToString("00")).ToList();
            MinuteSecondList = Enumerable.Range(0, 60).Select(i => i.ToString("00")).ToList();
            MilliSecondList = Enumerable.Range(0, 1000).Select(i => i.ToString("000")).ToList();

            if (model != null)
            {
                _templateName = model.TemplateName;
                _fileNamePrefix = model.FileNamePrefix;
                _siteName = model.SiteName;
                _userName = model.UserName;
                _templateDesc = model.TemplateDesc;
                // The pattern text of a new model does not parse and leaves the pickers at zero.
                if (TimeSpan.TryParse(model.LoggingIntervalTime, out TimeSpan interval))
                {
                    _selectedHour = interval.Hours.ToString("00");
                    _selectedMinute = interval.Minutes.ToString("00");
                    _selectedSecond = interval.Seconds.ToString("00");
                    _selectedMilliSecond = interval.Milliseconds.ToString("000");
                }
            }

            var network = ApplicationState.Instance.DeviceNetwork;
            IsSondeAvailable = IsDeviceConnected && network != null && AddressUtil.IsSondeAvailableInExoNetwork(network, out _sondeAddress);

            SiteNameDropdownCommand = new Command(async () =>
                SiteName = await PickFromList("Site name", DBController.Instance.GetSites().Select(s => s.SiteName), SiteName));
            UserNameDropdownCommand = new Command(async () =>
                UserName = await PickFromList("User name", DBController.Instance.GetAllUsersWithoutDefaultUser().Select(u => u.UserId), UserName));
            SaveBasicButtonCommand = new Command(OnSaveExecuted);
            ApplyToSondeCommand = new Command(OnApplyToSondeExecuted);
            EditTemplateCommand = new Command(OnEditExecuted);
        }

        #region Properties

        public List<string> HourList { get; private set; }

        public List<string> MinuteSecondList { get; private set; }

        public List<string> MilliSecondList { get; private set; }

        public string SelectedHour
        {
            get => _selectedHour;
            set { _selectedHour = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsSaveBasicEnabled)); }
        }

        public string SelectedMinute
        {
            get => _selectedMinute;
            set { _selectedMinute = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsSaveBasicEnabled)); }
        }

        public string SelectedSecond
        {
            get => _selectedSecond;
            set { _selectedSecond = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsSaveBasicEnabled)); }
        }

        public string SelectedMilliSecond
        {
            get => _selectedMilliSecond;
            set { _selectedMilliSecond = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsSaveBasicEnabled)); }
        }

        public string TemplateName
        {
            get => _templateName;
            set { _templateName = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsSaveBasicEnabled)); }
        }

        public string FileNamePrefix
        {
            get => _fileNamePrefix;
            set { _fileNamePrefix = value; OnPropertyChanged(); }
        }

        public string SiteName
        {
            get => _siteName;
            set { _siteName = value; OnPropertyChanged(); }
        }

        public string UserName
        {
            get => _userName;
            set { _userName = value; OnPropertyChanged(); }
        }

        public string TemplateDesc
        {
            get => _templateDesc;
            set { _templateDesc = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The starred fields: a name and a logging interval above zero.
        /// </summary>
        public bool IsSaveBasicEnabled => !string.IsNullOrWhiteSpace(TemplateName) && LoggingInterval > TimeSpan.Zero;

        public bool IsSondeAvailable { get; private set; }

        public bool IsViewModeVisible
        {
            get => _isViewModeVisible;
            set { _isViewModeVisible = value; OnPropertyChanged(); }
        }

        public ICommand SiteNameDropdownCommand { get; private set; }

        public ICommand UserNameDropdownCommand { get; private set; }

        public ICommand SaveBasicButtonCommand { get; private set; }

        public ICommand ApplyToSondeCommand { get; private set; }

        public ICommand EditTemplateCommand { get; private set; }

        #endregion

        private TimeSpan LoggingInterval
        {
            get
            {
                int.TryParse(SelectedHour, out int hours);
                int.TryParse(SelectedMinute, out int minutes);
                int.TryParse(SelectedSecond, out int seconds);
                int.TryParse(SelectedMilliSecond, out int milliSeconds);
                return new TimeSpan(0, hours, minutes, seconds, milliSeconds);
            }
        }

        /// <summary>
        /// Action sheet of the names from the database; Cancel keeps the current value.
        /// </summary>
        private async System.Threading.Tasks.Task<string> PickFromList(string title, IEnumerable<string> names, string currentValue)
        {
            var list = names.Where(n => !string.IsNullOrEmpty(n)).ToArray();
            if (list.Length == 0)
            {
                UIMessageController.DisplayCustomAlert("No " + title.ToLower() + " available");
                return currentValue;
            }
            var choice = await ShowActionSheet(title, "Cancel", null, list);
            return list.Contains(choice) ? choice : currentValue;
        }

        private void OnEditExecuted()
        {
            _isEditMode = true;
            Title = "Edit Template";
            IsViewModeVisible = false;
        }

        /// <summary>
        /// A new template is inserted, an edited one updated; then, as after a site is saved, a
        /// new list page loads the templates.
        /// </summary>
        private void OnSaveExecuted()
        {
            var isNameChanged = !string.Equals(TemplateName, _model.TemplateName, StringComparison.OrdinalIgnoreCase);
            if ((!_isEditMode || isNameChanged) && DBController.Instance.IsTemplateNameExists(TemplateName))
            {
                UIMessageController.DisplayCustomAlert("Template name already exists");
                return;
            }

            _model.TemplateName = TemplateName;
            _model.LoggingIntervalTime = LoggingInterval.ToString(@"hh\:mm\:ss\.fff");
            _model.FileNamePrefix = FileNamePrefix ?? string.Empty;
            _model.SiteName = SiteName ?? string.Empty;
            _model.UserName = UserName ?? string.Empty;
            _model.TemplateDesc = TemplateDesc;

            if (_isEditMode)
            {
                DBController.Instance.UpdateDeploymentTemplate(_model);
            }
            else
            {
                // The advanced settings have no page: a new template logs in normal mode with no
                // additional averaging, which is what the sonde is sent on apply.
                _model.TemplateCreatedDate = DateTime.Now.ToString();
                _model.LoggingMode = typeof(LoggingMode).GetField(nameof(LoggingMode.Normal)).GetCustomAttribute<EnumValueDataAttribute>().KeyValue;
                _model.AdditionalAverageTime = string.Empty;
                DBController.Instance.SaveDeploymentTemplate(new List<CreateDeployTemplateModel> { _model });
            }
            PushPageToMasterDetail(new DeploymentTemplateList());
        }

        /// <summary>
        /// DeploymentController stops any deployment, then writes the template fields in its
        /// own order.
        /// </summary>
        private async void OnApplyToSondeExecuted()
        {
            IsLoading = true;
            bool isApplied;
            try
            {
                isApplied = await DeploymentController.Instance.ApplyDeploymentTemplateToSonde(_model, _sondeAddress);
            }
            finally
            {
                IsLoading = false;
            }

            if (isApplied)
            {
                ApplicationState.Instance.SetSondeDeploymentStatus(SondeDeploymentStatus.Stopped);
                UIMessageController.DisplayCustomAlert("Template applied to the sonde");
            }
            else
            {
                UIMessageController.DisplayAlert("Deployment", "Failed to apply the template to the sonde", "OK");
            }
        }
    }
}
