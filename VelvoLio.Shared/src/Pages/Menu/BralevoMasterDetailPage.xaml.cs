/*
 * Shell page that swaps the detail page, decides what the hardware back button does, and refreshes
 * menu footer data when the side menu opens. Back presses on the root of the detail stack need a
 * second press within 30 seconds on the connections or offline page before disconnecting. On other
 * root pages they jump to a fallback page chosen by connection state. Opening the menu updates the
 * footer, and it starts a battery and memory refresh on a background task no more than once every
 * 3 seconds.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using VelvoLio.Shared.Pages.Dashboard;
using VelvoLio.Shared.Pages.Login;
using VelvoLio.Shared.ViewModels.Menu;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static VelvoLio.Common.Utility;

namespace VelvoLio.Shared.Pages.Menu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BralevoMasterDetailPage : MasterDetailPage
	{
        /// <summary>
        /// Resolved in the constructor and used only to show the exit toast.
        /// </summary>
        private IMessage message;
        /// <summary>
        /// Starts at construction time, so opening the menu within 3 seconds of page creation skips
        /// the battery refresh.
        /// </summary>
        private DateTime lastUpdatedTime = DateTime.Now;
        private readonly TimeSpan minUpdateInterval = new TimeSpan(0, 0, 3); //minimum 3 seconds

        private readonly TimeSpan minTapInterval = new TimeSpan(0, 0, 30); //minimum 30 seconds
        /// <summary>
        /// Starts at construction time, so a first back press within 30 seconds of page creation
        /// already counts as the confirming press.
        /// </summary>
        private DateTime lastTapTimestamp = DateTime.Now;

        public BralevoMasterDetailPage ()
		{
			InitializeComponent ();
            message =  DependencyService.Get<IMessage>();
            IsPresentedChanged += BralevoMasterDetailPage_IsPresentedChanged;
        }

        private void ChangeDetailPage(object sender, Page page)
        {
            IsPresented = false;
            // Comparing types means picking the page already shown only closes the menu instead of
            // rebuilding it.
            if (((NavigationPage)Detail).CurrentPage.GetType() == page.GetType())
            {
                return;
            }
            NavigateToDetailPage(page);
        }

        protected override bool OnBackButtonPressed()
        {
            NavigationPage detail = Detail as NavigationPage;
            Page currentPage = detail.CurrentPage;
            // Flags whether back navigation is leaving the import file list, by comparing the
            // page's string form.
            if (currentPage?.ToString() == "VelvoLio.Shared.ImportFileListView")
                Utility.Instance.IsInAppNavigationFromImport = true;
            else
                Utility.Instance.IsInAppNavigationFromImport = false;
            // Only handled at the root of the detail stack with the menu closed; otherwise the
            // base class handles it.
            if (detail.RootPage == detail.CurrentPage && !IsPresented)
            {
                if (currentPage.GetType() == typeof(ConnectionsPage) || currentPage.GetType() == typeof(OfflinePage))
                {
                    DateTime currentTime = DateTime.Now;
                    try
                    {
                        // Returning false lets the platform handle the press. For example, a toast
                        // at t=0 and a second press at t=10s disconnects.
                        if (currentTime - lastTapTimestamp < minTapInterval)
                        {
                            viewModel.Disconnect();
                            return false;
                        }
                        message.ShowToastMessage("Press again to exit");
                        return true;
                    }
                    finally
                    {
                        // Runs on both branches, so each press restarts the 30 second window.
                        lastTapTimestamp = currentTime;
                    }

              }
              else
              {
                // From live data while connected, back goes to connections; other root pages go to
                // live data or offline.
                if (currentPage.GetType() == typeof(LiveDataCollapsedStatus) && viewModel.IsDeviceConnected)
                    NavigateToDetailPage(new ConnectionsPage());
                else if (viewModel.IsDeviceConnected)
                    NavigateToDetailPage(new LiveDataCollapsedStatus());
                else
                    NavigateToDetailPage(new OfflinePage());
                        return true;
              }
            }
            else
            {
                return base.OnBackButtonPressed();
            }
        }
        void NavigateToDetailPage(Page page)
        {
            Page currentPage = (Detail as NavigationPage).CurrentPage;
            if (currentPage?.ToString() == "VelvoLio.Shared.ImportFileListView")
                Utility.Instance.IsInAppNavigationFromImport = true;
            else
                Utility.Instance.IsInAppNavigationFromImport = false;
            // Wrapping the page in a new NavigationPage discards the old detail back stack.
            Detail = new NavigationPage(page);
        }

        void BralevoMasterDetailPage_IsPresentedChanged(object sender, EventArgs e)
        {
            if (IsPresented)
            {
                var viewModel = BindingContext as MasterPageViewModel;
                viewModel.UpdateFooterInfo();

                // For example, reopening 2 seconds after the last refresh only updates the footer.
                if ((DateTime.Now - lastUpdatedTime) > minUpdateInterval)
                {
                    Task.Run(async () =>
                    {
                        // Stamped before awaiting, so the interval counts from when the refresh
                        // starts.
                        lastUpdatedTime = DateTime.Now;
                        await viewModel.UpdateBatteryAndMemory();
                    });
                }
            }
        }
        }
}
