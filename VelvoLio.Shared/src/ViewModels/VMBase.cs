/*
 * Base view model that raises property-change notifications, wraps Xamarin.Forms and popup-plugin
 * navigation, and shows alerts and action sheets. Navigation resolves against CurrentPage when one
 * is assigned, or else against the Detail navigation page of the app's master-detail main page.
 * Disconnect tears down the device session by dropping the interruption subscription, clearing
 * stored device state and disconnecting live data. Pop failures are swallowed, while push failures
 * propagate to the caller.
 */
namespace VelvoLio.Shared.ViewModels
{
    using System;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;
    using Common;
    using Interface;
    using VelvoLio.Shared.ViewModels.DataModels;
    using Microsoft.AppCenter.Crashes;
    using Pages.Menu;
    using Rg.Plugins.Popup.Extensions;
    using Rg.Plugins.Popup.Pages;
    using Rg.Plugins.Popup.Services;
    using Xamarin.Forms;

    public class VMBase : System.ComponentModel.INotifyPropertyChanged
    {
        private string _title;
        private bool _isLoading;

        /// <summary>
        /// Disconnect replaces this with a fresh source and does not cancel the previous one.
        /// </summary>
        internal CancellationTokenSource cancellation;
        /// <summary>
        /// Starts true, and Disconnect sets it to false. Nothing in this class sets it back.
        /// </summary>
        internal bool isRunning = true;

        #region Properties

        /// <summary>
        /// When null, Navigation falls back to the master-detail Detail page.
        /// </summary>
        protected Page CurrentPage
        {
            get;
            set;
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged();
            }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                OnPropertyChanged();
            }
        }

        public bool IsDeviceConnected
        {
            get
            {
                // Reads the controller singleton on every access. No PropertyChanged is raised for
                // this property here.
                return Controller.CommunicationController.Instance.CurrentCommunicationStatus == CommunicationStatus.Connected;
            }
        }

        /// <summary>
        /// If CurrentPage is null and MainPage is not a MasterDetailPage, or its Detail is not a
        /// NavigationPage, the `as` casts give null and reading Navigation throws
        /// NullReferenceException.
        /// </summary>
        protected INavigation Navigation =>
            (CurrentPage ?? ((Application.Current.MainPage as MasterDetailPage).Detail as NavigationPage)).Navigation;

        #endregion

        public void Disconnect()
        {
            // Removes this subscriber's handler for "DeviceInterrupted" messages sent from
            // Application.Current.
            MessagingCenter.Unsubscribe<string>(Application.Current, "DeviceInterrupted");
            ApplicationState.Instance.ConnectedDeviceBluetoothName = string.Empty;
            cancellation = new CancellationTokenSource();
            Controllers.Functionality.LiveDataController.DisconnectDevice();
            ApplicationState.Instance.Reset();
            isRunning = false;
        }

        #region Popup

        protected async Task<string> ShowActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            return await Application.Current.MainPage.DisplayActionSheet(title, cancel, destruction, buttons);
        }

        #endregion
        #region Page

        /// <summary>
        /// Any exception is caught and discarded, including one from an empty stack or an
        /// unresolvable Navigation.
        /// </summary>
        protected async Task PopAsync(bool animate = true)
        {
            try
            {
                await Navigation.PopAsync(animate);
            }
            catch
            {
            }
        }

        public async Task PopModalAsync(bool animate = true)
        {
            try
            {
                await Navigation.PopModalAsync(animate);
            }
            catch
            {
            }
        }

        public async Task PushPage(Page page, bool animate = true)
        {
            await Navigation.PushAsync(page, animate);
        }

        public async Task PushModalPage(Page page, bool animate = true)
        {
            await Navigation.PushModalAsync(page, animate);
        }

        public async Task PushPopupPage(PopupPage page, bool animate = true)
        {
            await Navigation.PushPopupAsync(page, animate);
        }

        /// <summary>
        /// Static because it uses the plugin's global popup stack rather than Navigation. It does
        /// nothing when that stack is null or empty.
        /// </summary>
        public static async Task PopPopupPage()
        {
            if (PopupNavigation.Instance.PopupStack?.Any() == true)
            {
                await PopupNavigation.Instance.PopAsync(true);
            }
        }

        public async Task PushPageToMasterDetailAsync(Page page)
        {
            // Runs on the main thread because replacing Detail or MainPage changes the UI.
            await Device.InvokeOnMainThreadAsync(() => { PushPageToMasterDetail(page); });
        }

        /// <summary>
        /// Sets Detail to a new NavigationPage, so the old detail stack is replaced rather than
        /// pushed onto. If MainPage is not a BralevoMasterDetailPage, a new one becomes MainPage.
        /// </summary>
        public void PushPageToMasterDetail(Page page)
        {
            var navPage = new NavigationPage(page);

            if (Application.Current.MainPage is BralevoMasterDetailPage currentPage)
            {
                currentPage.Detail = navPage;
            }
            else
            {
                Application.Current.MainPage = new BralevoMasterDetailPage()
                {
                    Detail = navPage
                };
            }
        }

        public virtual void OnAppearing()
        {
        }

        public virtual void OnDisappearing()
        {
        }

        #endregion

        #region Alert

        public async Task DisplayAlertMessage(string message)
        {
            if (string.IsNullOrEmpty(message)) return;
            // BeginInvokeOnMainThread does not await the lambda, so this method returns before the
            // alert is dismissed.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.DisplayAlert("Alert", message, "OK");
            });
        }

        public bool IsMemoryAvailable(int fileSize)
        {
            // Delegates to the platform ISettingsService resolved through DependencyService.
            return DependencyService.Get<ISettingsService>().IsMemoryAvailable(fileSize);
        }

        #endregion

        #region Property Changed

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name; for example, the Title setter
        /// raises "Title".
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertiesName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertiesName));
        }

        #endregion
    }
}
