/*
 * Handles taps on a footer's wiper, continuous-recording and single-point-recording icons by
 * updating the LiveDataViewModel taken from BindingContext. Each recording handler reads its own
 * icon's image file name to decide whether the tap starts or stops, then swaps icons so the other
 * recording mode shows grey. The two public flags and _isBusy block a second recording mode, or a
 * repeated tap, while one is in progress. RecordingText joins wiping and recording into one
 * string, so stopping a recording can fall back to "Wiping" and keep the toast up while the wiper
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VelvoLio.Interface;
using VelvoLio.Shared.ViewModels.Dashboard;
using VelvoLio.Models;

namespace VelvoLio.Shared.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FooterView : ContentView
    {
        #region Global Declarations
        /// <summary>
        /// Set while a recording tap is being handled. For a continuous start it stays set through
        /// the one-second delay until the stop icon appears, so taps in that window are ignored.
        /// </summary>
        bool _isBusy = false;
        #endregion

        #region Constructor
        public FooterView()
        {
            InitializeComponent();
        }
        #endregion

        #region Private Methods
        private void Wiper_Tapped(object sender, EventArgs e)
        {
            LiveDataViewModel liveDataViewModel = BindingContext as LiveDataViewModel;
            // A disabled wiper icon means the tap does nothing.
            if (liveDataViewModel.WiperSource == "wiper_disabled.png")
            {
                return;
            }
            if (liveDataViewModel.CheckStatusAndStartWiper())
            {
                liveDataViewModel.ToastVisible = true;
                liveDataViewModel.RecordingText = "Wiping";
            }
        }

        private void ContinuousRecording_Tapped(object sender, EventArgs e)
        {
            // Continuous recording can neither start nor stop while a single-point recording is
            // running or another tap is still being handled.
            if (IsSinglePointRecordingEnabled || _isBusy)
            {
                return;
            }

            LiveDataViewModel liveDataViewModel = BindingContext as LiveDataViewModel;

            // With no live data there is nothing to record, so the user gets a toast and no state
            // changes.
            if (liveDataViewModel.ListLiveData == null)
            {
                DependencyService.Get<VelvoLio.Interface.IMessage>().ShowToastMessage("Unable to start recording");
                return;
            }

            // Read before the view is disabled: disabling fires the DataTriggers, which grey all
            // three icons until the view is enabled again.
            bool isStart = (ContinuousRecording.Source as FileImageSource).File == "continiousblue.png";
            self.IsEnabled = false;

            _isBusy = true;

            if (isStart)
            {
                // If the wiper toast is already showing, the text names both activities. Stopping
                // later checks for this exact string.
                if (liveDataViewModel.ToastVisible && liveDataViewModel.RecordingText == "Wiping")
                {
                    liveDataViewModel.RecordingText = "Wiping & Recording";
                }
                else
                {
                    liveDataViewModel.RecordingText = "Recording";
                }

                liveDataViewModel.IsRecording = true;

                ContinuousRecording.Source = "continiousgrey";
                IsContinuousRecordingEnabled = true;
                liveDataViewModel.ToastVisible = true;
                liveDataViewModel.EnableWiper(false);

                SinglePointRecording.Source = "singlepointgrey.png";

                MessagingCenter.Send<string>("ContinuosRecordingStarted", "ContinuosRecordingStarted");

                // The stop icon appears only after one second: the wait runs off the UI thread,
                // and the icon swap and busy reset go back to the main thread. The view is
                // re-enabled at the end of the method right away, so during that second only
                // _isBusy blocks taps.
                Task.Run(async () =>
                {
                    await Task.Delay(1000); // 1 Seconds Delay

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ContinuousRecording.Source = "StopRecording.png";
                        _isBusy = false;
                    });
                });

            }
            else
            {
                liveDataViewModel.IsRecording = false;

                // While the wiper is still running, the toast stays up with its text cut back to
                // Wiping and the wiper stays disabled. Otherwise the toast hides and the wiper is
                // enabled again.
                if (liveDataViewModel.RecordingText == "Wiping & Recording")
                {
                    liveDataViewModel.RecordingText = "Wiping";
                }
                else
                {
                    liveDataViewModel.ToastVisible = false;
                    liveDataViewModel.EnableWiper(true);
                }

                ContinuousRecording.Source = "continiousblue.png";
                IsContinuousRecordingEnabled = false;

                SinglePointRecording.Source = "singlepointblue.png";

                MessagingCenter.Send<string>("ContinuosRecordingStopped", "ContinuosRecordingStopped");

                _isBusy = false;
            }

            self.IsEnabled = true;
        }

        public bool IsContinuousRecordingEnabled { get; set; }
        public bool IsSinglePointRecordingEnabled { get; set; }

        private async void SingleRecording_Tapped(object sender, EventArgs e)
        {
            // Single-point recording is refused while either recording mode is active or a tap is
            // being handled.
            if (IsContinuousRecordingEnabled == true || IsSinglePointRecordingEnabled == true || _isBusy)
            {
                return;
            }

            // Read before the view is disabled, whose DataTrigger greys the icon.
            bool isStart = (SinglePointRecording.Source as FileImageSource).File == "singlepointblue.png";
            self.IsEnabled = false;

            _isBusy = true;

            LiveDataViewModel liveDataViewModel = BindingContext as LiveDataViewModel;

            if (isStart)
            {
                if (liveDataViewModel.ToastVisible && liveDataViewModel.RecordingText == "Wiping")
                {
                    liveDataViewModel.RecordingText = "Wiping & Recorded";
                }
                else
                {
                    liveDataViewModel.RecordingText = "Recorded";
                }

                liveDataViewModel.IsRecording = true;

                SinglePointRecording.Source = "StopRecording.png";
                ContinuousRecording.Source = "continiousgrey.png";
                liveDataViewModel.EnableWiper(false);

                IsSinglePointRecordingEnabled = true;

                // Each single-point recording gives the export a fresh, empty list before the
                // one-second wait and the CSV export.
                liveDataViewModel.SavedDataToExport = new List<ExportDataModel>();
                liveDataViewModel.ToastVisible = true;

                await Task.Delay(1000); // 1 Seconds Delay

                await liveDataViewModel.ExportDataToCSV(true);

                liveDataViewModel.IsRecording = false;

                ContinuousRecording.Source = "continiousblue.png";

                // With the wiper still running, only the single-point flag and icon are reset, so
                // the toast keeps showing Wiping and the wiper stays disabled. Otherwise
                // StopRecording hides the toast and the wiper is enabled.
                if (liveDataViewModel.RecordingText == "Wiping & Recorded")
                {
                    liveDataViewModel.RecordingText = "Wiping";

                    IsSinglePointRecordingEnabled = false;
                    SinglePointRecording.Source = "singlepointblue.png";
                }
                else
                {
                    StopRecording(liveDataViewModel);
                    liveDataViewModel.EnableWiper(true);
                }
            }
            else
            {
                // Reached when the icon is not the blue start image even though no mode flag is
                // set. Only the single-point state is reset.
                StopRecording(liveDataViewModel);
            }

            self.IsEnabled = true;
            _isBusy = false;
        }

        /// <summary>
        /// Hides the toast, clears the single-point flag and restores the blue icon. The wiper and
        /// the continuous icon are left to the caller.
        /// </summary>
        private void StopRecording(LiveDataViewModel liveDataViewModel)
        {
            liveDataViewModel.ToastVisible = false;

            IsSinglePointRecordingEnabled = false;

            SinglePointRecording.Source = "singlepointblue.png";
        }
        #endregion
    }
}
