using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VelvoLio.Common;
using VelvoLio.Controller.Functionality;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Interface;
using VelvoLio.Interfaces;
using VelvoLio.Models;
using VelvoLio.Shared.ViewModels.DataModels;
using VelvoLio.Shared.ViewModels.Login;
using Xamarin.Forms;

namespace VelvoLio.Shared.ViewModels.Dashboard
{
    /// <summary>
    /// Live data dashboard and its footer: polls LiveDataController at the user's interval, shows
    /// the visible readings, records them to CSV (single point or continuous) and runs the wiper.
    /// </summary>
    public class LiveDataViewModel : VMBase
    {
        private const string WiperIcon = "wiper.png";
        private const string WiperDisabledIcon = "wiper_disabled.png";

        private CancellationTokenSource readCancellation;
        private bool isContinuousRecording;

        #region Properties

        public INavigation CurrentNavigation { get; set; }
        public string PreviousInterval { get; set; }
        public bool IsRecording { get; set; }
        public List<ExportDataModel> SavedDataToExport { get; set; }
        public List<string> Lakes { get; private set; }

        private string _deviceTypeName;
        public string DeviceTypeName
        {
            get { return _deviceTypeName; }
            set { _deviceTypeName = value; OnPropertyChanged(nameof(DeviceTypeName)); }
        }

        private string _interval;
        public string Interval
        {
            get { return _interval; }
            set { _interval = value; OnPropertyChanged(nameof(Interval)); }
        }

        private string _selectedLake;
        public string SelectedLake
        {
            get { return _selectedLake; }
            set { _selectedLake = value; OnPropertyChanged(nameof(SelectedLake)); }
        }

        private bool _isProgressVisible;
        public bool IsProgressVisible
        {
            get { return _isProgressVisible; }
            set { _isProgressVisible = value; OnPropertyChanged(nameof(IsProgressVisible)); }
        }

        private bool _isConnectionInterrupted;
        public bool IsConnectionInterrupted
        {
            get { return _isConnectionInterrupted; }
            set { _isConnectionInterrupted = value; OnPropertyChanged(nameof(IsConnectionInterrupted)); }
        }

        private bool _toastVisible;
        public bool ToastVisible
        {
            get { return _toastVisible; }
            set { _toastVisible = value; OnPropertyChanged(nameof(ToastVisible)); }
        }

        private string _recordingText = string.Empty;
        public string RecordingText
        {
            get { return _recordingText; }
            set { _recordingText = value; OnPropertyChanged(nameof(RecordingText)); }
        }

        private string _wiperSource = WiperIcon;
        public string WiperSource
        {
            get { return _wiperSource; }
            set { _wiperSource = value; OnPropertyChanged(nameof(WiperSource)); }
        }

        /// <summary>
        /// The visible readings of the latest reply, in the user's order; null until one arrives.
        /// </summary>
        private List<LiveDataModel> _listLiveData;
        public List<LiveDataModel> ListLiveData
        {
            get { return _listLiveData; }
            set { _listLiveData = value; OnPropertyChanged(nameof(ListLiveData)); }
        }

        private ObservableCollection<LiveDataModel> _liveDataCollection;
        public ObservableCollection<LiveDataModel> LiveDataCollection
        {
            get { return _liveDataCollection; }
            set { _liveDataCollection = value; OnPropertyChanged(nameof(LiveDataCollection)); }
        }

        #endregion

        public LiveDataViewModel()
        {
            Lakes = DBController.Instance.GetSites()?.Select(site => site.SiteName).ToList() ?? new List<string>();
            SelectedLake = Lakes.FirstOrDefault() ?? string.Empty;
        }

        #region Live data

        /// <summary>
        /// Resumes polling (clearing a busy flag left by another screen) at the user's stored interval.
        /// </summary>
        public void TurnOnLiveData()
        {
            LiveDataController.Instance.IsBusy = false;
            DeviceTypeName = ApplicationState.Instance.RootDeviceTypeForDisplay().ToString();
            Interval = DBController.Instance.GetInterval(BluetoothConnectionPageViewModel.CurrentUserId());
            StartReading();
        }

        /// <summary>
        /// Shows the last readings, or loads the live parameter list first when there is none.
        /// </summary>
        public void GetDataFirstTime()
        {
            if (LiveDataController.Instance.liveDataParametersModel?.Count > 0)
            {
                ShowLiveData();
                return;
            }
            IsProgressVisible = true;
            // Off the main thread, since each request waits for its reply.
            Task.Run(() => LiveDataController.Instance.GetParamsForLiveData((sender, e) => Device.BeginInvokeOnMainThread(() => IsProgressVisible = false)));
        }

        public void CancelRead()
        {
            readCancellation?.Cancel();
        }

        /// <summary>
        /// Takes the picker's value ("h,m,s", or a count of seconds), stores it for the user and
        /// restarts polling with it.
        /// </summary>
        public void SetLiveInterval(string pickedValue)
        {
            int seconds = ToSeconds(pickedValue);
            if (seconds < 1)
            {
                UIMessageController.DisplayCustomAlert("Please select an interval of at least one second");
                return;
            }
            Utility.Instance.SetLiveDataInterval(seconds / 3600, seconds / 60 % 60, seconds % 60);
            Interval = Utility.Instance.IntervalLiveData;
            DBController.Instance.SetInterval(Interval, BluetoothConnectionPageViewModel.CurrentUserId());
            StartReading();
        }

        private void StartReading()
        {
            readCancellation?.Cancel();
            var cancellation = readCancellation = new CancellationTokenSource();
            Device.StartTimer(TimeSpan.FromSeconds(Math.Max(ToSeconds(Interval), 1)), () =>
            {
                if (cancellation.IsCancellationRequested)
                {
                    return false;
                }
                Task.Run(() => LiveDataController.Instance.GetLiveData());
                return true;
            });
        }

        /// <summary>
        /// "hh:mm:ss" or "h,m,s" to seconds; a single number is taken as seconds.
        /// </summary>
        private static int ToSeconds(string value)
        {
            int seconds = 0;
            foreach (string part in (value ?? string.Empty).Split(':', ','))
            {
                int.TryParse(part, out int number);
                seconds = seconds * 60 + number;
            }
            return seconds;
        }

        private void ShowLiveData()
        {
            var readings = LiveDataController.Instance.liveDataModelNew;
            if (readings == null || readings.Count == 0)
            {
                return;
            }
            ListLiveData = readings.Where(r => r.IsVisible).OrderBy(r => r.VisibilityOrder).ToList();
            LiveDataCollection = new ObservableCollection<LiveDataModel>(ListLiveData);
            IsProgressVisible = false;
            if (isContinuousRecording)
            {
                SavedDataToExport?.Add(CreateRecord());
            }
        }

        #endregion

        #region Messages

        public void SubscribeMessages()
        {
            MessagingCenter.Subscribe<string>(this, "LiveDataPoint", sender => Device.BeginInvokeOnMainThread(ShowLiveData));
            MessagingCenter.Subscribe<string>(this, "ContinuosRecordingStarted", sender =>
            {
                SavedDataToExport = new List<ExportDataModel>();
                isContinuousRecording = true;
            });
            MessagingCenter.Subscribe<string>(this, "ContinuosRecordingStopped", async sender => await StopContinuousRecording());
        }

        public void UnSubscribeMessages()
        {
            MessagingCenter.Unsubscribe<string>(this, "LiveDataPoint");
            MessagingCenter.Unsubscribe<string>(this, "ContinuosRecordingStarted");
            MessagingCenter.Unsubscribe<string>(this, "ContinuosRecordingStopped");
        }

        /// <summary>
        /// Listens once for the edit page closing; a save reloads the parameter list so the new
        /// order and visibility show.
        /// </summary>
        public void SubscribeForEditParameterMessages()
        {
            MessagingCenter.Unsubscribe<string, bool>(this, "LiveDataParametersEdited");
            MessagingCenter.Subscribe<string, bool>(this, "LiveDataParametersEdited", (sender, isSaved) =>
            {
                MessagingCenter.Unsubscribe<string, bool>(this, "LiveDataParametersEdited");
                Interval = PreviousInterval;
                if (isSaved)
                {
                    Task.Run(() => LiveDataController.Instance.RefreshParameters());
                }
            });
        }

        #endregion

        #region Recording

        /// <summary>
        /// Leaving the page ends a continuous recording and writes what it collected.
        /// </summary>
        public void SaveLiveRecording()
        {
            if (isContinuousRecording)
            {
                IsRecording = false;
                ToastVisible = false;
                RecordingText = string.Empty;
                _ = StopContinuousRecording();
            }
        }

        private async Task StopContinuousRecording()
        {
            if (!isContinuousRecording)
            {
                return;
            }
            isContinuousRecording = false;
            await ExportDataToCSV(false);
        }

        /// <summary>
        /// Writes SavedDataToExport (plus the current reading for a single point) to a new
        /// measurement file under "Data Management", then clears it.
        /// </summary>
        public async Task ExportDataToCSV(bool isSinglePointSave)
        {
            if (isSinglePointSave && ListLiveData != null)
            {
                SavedDataToExport = SavedDataToExport ?? new List<ExportDataModel>();
                SavedDataToExport.Add(CreateRecord());
            }
            var records = SavedDataToExport;
            SavedDataToExport = null;
            if (records == null || records.Count == 0)
            {
                DependencyService.Get<IMessage>().ShowToastMessage("No data to record");
                return;
            }
            StringBuilder data = await new ExportDataToCSV().ExportData(records, isSinglePointSave);
            DependencyService.Get<IExport>().ExportToCSV(data, Common.Common.GetNewLiveRecordingFileName());
        }

        private ExportDataModel CreateRecord()
        {
            DateTime now = DateTime.Now;
            return new ExportDataModel
            {
                LiveDataModels = ListLiveData,
                SelectedLake = SelectedLake,
                CapturedLiveDataDateTime = now,
                TimeFraction = (now.Millisecond / 1000d).ToString("0.00", CultureInfo.InvariantCulture)
            };
        }

        #endregion

        #region Wiper

        public void EnableWiper(bool isEnabled)
        {
            WiperSource = isEnabled ? WiperIcon : WiperDisabledIcon;
        }

        /// <summary>
        /// Starts a wipe when the network has a wiper and a sonde to command it; otherwise says so
        /// and returns false.
        /// </summary>
        public bool CheckStatusAndStartWiper()
        {
            var network = ApplicationState.Instance.DeviceNetwork;
            if (IsConnectionInterrupted || network == null || !AddressUtil.IsWiperAvailableInExoNetwork(network, out _)
                || !AddressUtil.IsSondeAvailableInExoNetwork(network, out byte[] sondeAddress))
            {
                UIMessageController.DisplayCustomAlert("No wiper available on the instrument");
                return false;
            }
            EnableWiper(false);
            WiperController.Instance.StartWiper(OnWiperStatus, sondeAddress);
            return true;
        }

        /// <summary>
        /// Told the wiping interval reply (the wipe started), then the wiper status reply (var
        /// 255), which ends the wipe.
        /// </summary>
        private void OnWiperStatus(object sender, EventArgs e)
        {
            if (!((e as GenericDataModel)?.Response is char))
            {
                return;
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                LiveDataController.Instance.IsBusy = false;
                if (RecordingText == "Wiping & Recording")
                {
                    RecordingText = "Recording";
                }
                else if (RecordingText == "Wiping")
                {
                    RecordingText = string.Empty;
                    ToastVisible = false;
                    EnableWiper(true);
                }
            });
        }

        #endregion
    }
}
