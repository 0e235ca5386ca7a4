/*
 * Shows a live-data page bound to one view model that the constructor creates and every later
 * appearance reuses. Taps on the menu image, the overlay grid and the edit label all go through
 * ShowHidePopup, which shows or hides the popup menu and overlay together. OnAppearing binds the
 * view model, starts live data and subscribes to the "DeviceInterrupted" message and the view
 * model's messages. OnDisappearing cancels reading, unsubscribes the view model's messages and
 * saves the recording.
 */
using VelvoLio.Shared.ViewModels.DataModels;
using VelvoLio.Shared.ViewModels.Dashboard;
using VelvoLio.Shared.Views;
using XamForms.PickerView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace VelvoLio.Shared
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LiveDataCollapsedStatus : ContentPage
	{
		LiveDataViewModel vmLiveData;

		public LiveDataCollapsedStatus()
		{
			NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
			imgPopupMenu.GestureRecognizers.Add(new TapGestureRecognizer(ShowHidePopup));
			lblOpenEditView.GestureRecognizers.Add(new TapGestureRecognizer(NavigateToEdit));
			gdLayover.GestureRecognizers.Add(new TapGestureRecognizer(ShowHidePopup));
			vmLiveData = new LiveDataViewModel();
		}

		private void NavigateToEdit(View arg1, object arg2)
		{
			// The popup is closed first, so it is dismissed even when the interrupted check below
			// returns early.
			ShowHidePopup(arg1, arg2);
			if (vmLiveData.IsConnectionInterrupted)
			{
				return;
			}
			// Keeps the current interval as PreviousInterval before the edit page opens.
			vmLiveData.PreviousInterval = vmLiveData.Interval;
			vmLiveData.SubscribeForEditParameterMessages();
			Navigation.PushAsync(new EditLiveDataPage());
		}

		private void ShowHidePopup(View arg1, object arg2)
		{
            if(vmLiveData.IsConnectionInterrupted)
            {
				popupMenu.IsVisible = false;
				gdLayover.IsVisible = false;
				return;
            }
			// While the interval selector is open, a tap closes the selector, menu and overlay at
			// once instead of toggling them.
			if (gdIntervalSelector.IsVisible)
			{
				gdIntervalSelector.IsVisible = false;
				popupMenu.IsVisible = false;
				gdLayover.IsVisible = false;
				return;
			}
			// Menu and overlay are flipped together, so a tap on the overlay while the menu is
			// open hides both.
			popupMenu.IsVisible = !popupMenu.IsVisible;
			gdLayover.IsVisible = !gdLayover.IsVisible;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			(Application.Current.MainPage as Pages.Menu.BralevoMasterDetailPage).IsGestureEnabled = false;
			// Navigation and BindingContext are set before live data starts.
			vmLiveData.CurrentNavigation = Navigation;
			BindingContext = vmLiveData;
			vmLiveData.TurnOnLiveData();
			vmLiveData.GetDataFirstTime();
			MessagingCenter.Subscribe<string>(Application.Current, "DeviceInterrupted", OnDeviceConnectionInterrupted);
			vmLiveData.SubscribeMessages();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			(Application.Current.MainPage as Pages.Menu.BralevoMasterDetailPage).IsGestureEnabled = true;
			ApplicationState.Instance.PreviousPage = ApplicationPage.LiveData;
			vmLiveData.CancelRead();
			vmLiveData.UnSubscribeMessages();
			vmLiveData.SaveLiveRecording();
		}

		protected override bool OnBackButtonPressed()
		{
			// The check ignores case, so any text beginning "Wiping" blocks back navigation, and
			// returning true keeps the page open.
			if (vmLiveData.RecordingText.ToLower().StartsWith("wiping"))
			{
				VelvoLio.Controllers.Functionality.ImportDataFromDeviceController.Instance.ShowToastMessage("Wiping in progress");
				return true;
			}
			else
			{
				return base.OnBackButtonPressed();
			}
		}

		// Event Handlers
		void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
		{
            // Taps are ignored while a toast is showing.
            if (!vmLiveData.ToastVisible)
            {
			    pickerPopup.Focus();
            }
		}

		void SondeType_Tapped(object sender, System.EventArgs e)
        {
			if (!vmLiveData.ToastVisible)
            {
                vmLiveData.PushPageToMasterDetail(new Pages.Dashboard.ConnectionsPage());
            }
        }

        void OpenMainMenu_Tapped(object sender, System.EventArgs e)
        {
            if (!vmLiveData.ToastVisible)
            {
                (pageLiveData.Parent.Parent as Pages.Menu.BralevoMasterDetailPage).IsPresented = true;
            }
        }

        void IntervalTime_Tapped(object sender, System.EventArgs e)
        {
			gdIntervalSelector.IsVisible = true;
			gdLayover.IsVisible = true;
        }

		void btnSave_Clicked(object sender, System.EventArgs e)
        {
			gdIntervalSelector.IsVisible = false;
			gdLayover.IsVisible = false;
			// The entry text is passed unparsed to SetLiveInterval after the selector closes.
			vmLiveData.SetLiveInterval(entryValue.Text);
		}

		void btnCancel_Clicked(object sender, System.EventArgs e)
        {
			gdIntervalSelector.IsVisible = false;
			gdLayover.IsVisible = false;
		}

		void OnDeviceConnectionInterrupted (string message)
        {
			vmLiveData.IsConnectionInterrupted = true;
			if (vmLiveData.IsRecording)
			{
				// The UI changes are queued on the main thread, and the stop message below is sent
				// without waiting for them to run.
				Device.BeginInvokeOnMainThread(() =>
				{
					footerView.IsEnabled = false;
					vmLiveData.ToastVisible = false;
					vmLiveData.RecordingText = string.Empty;
				});
				MessagingCenter.Send<string>("ContinuosRecordingStopped", "ContinuosRecordingStopped");
			}
		}
    }
}
