/*
 * Drives the offline menu page. Selecting a menu entry uses its title to choose the page that
 * viewModel pushes into the master-detail view, and most entries ask for storage permission first.
 * The scan button opens the Bluetooth connection page. Menu navigation runs in fire-and-forget
 * tasks, so the selection handler returns before any prompt or page push finishes.
 */
using System;
using System.Threading.Tasks;
using VelvoLio.Controllers;
using VelvoLio.Shared.ViewModels.Login;
using VelvoLio.Models.Menu;
using VelvoLio.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VelvoLio.Shared.Pages.Site_Management;
using VelvoLio.CalibrationEngine;
using VelvoLio.Shared.Pages.ContactTALRAREL;
using VelvoLio.Shared.Pages.App_Setting;
using VelvoLio.CalibrationInterface;
using VelvoLio.Interface;
using VelvoLio.Shared.Helpers;
using Rg.Plugins.Popup.Extensions;

namespace VelvoLio.Shared.Pages.Login
{
    /// <summary>
    /// Class OfflinePage
    /// Implements the <see cref="Xamarin.Forms.ContentPage" />
    /// </summary>
    /// <seealso cref="Xamarin.Forms.ContentPage" />
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfflinePage : ContentPage
    {



        public OfflinePage()
        {
                InitializeComponent();
        }

        private void OfflineItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

            // A null selection, or an item that is not a MenuHeader, makes this line throw.
            var selected = (e.SelectedItem as MenuHeader).Title;
            // Titles must match exactly, including case, and any title not listed here does
            // nothing.
            switch (selected)
            {
                case "Manage Site":
                    // The discarded task runs on the thread pool, so its exceptions go unobserved.
                    // If permission is refused, no page is pushed and the user gets no message.
                    _ = Task.Run(async () => {
                        if (await RequestStoragePermission())
                        {
                            await viewModel.PushPageToMasterDetailAsync(new SiteManagementLandingPage(false, null, null));
                        }
                    });
                    break;

                case "View Recorded Data":
                    // The flag is cleared right away, before the permission check, so it stays
                    // false even when permission is refused.
                    Utility.Instance.IsImportData = false;

                    _ = Task.Run(async () => {
                        if (await RequestStoragePermission())
                        {
                            await viewModel.PushPageToMasterDetailAsync(new RecordedDataPage());
                        }
                    });

                    break;

                case "Create New Site":

                    _ = Task.Run(async () => {
                        if (await RequestStoragePermission())
                        {
                            await viewModel.PushPageToMasterDetailAsync(new CreateSitePage());
                        }
                    });

                    break;

                case "App Setting":

                    _ = Task.Run(async () => {
                        if (await RequestStoragePermission())
                        {
                            await viewModel.PushPageToMasterDetailAsync(new AppSettingTabbedPage());
                        }
                    });

                    break;

                case "Contact TALRAREL":

                    // This entry is the only one that opens its page without asking for storage
                    // permission.
                    _ = Task.Run(async () => {
                        await viewModel.PushPageToMasterDetailAsync(new ContactTALRARELPage());
                    });
                    break;
            }
        }

        /// <summary>
        /// Because this is an async void handler, an exception from the push is raised on the UI
        /// context rather than returned to a caller.
        /// </summary>
        private async void btnScanClicked(object sender, System.EventArgs e)
        {
            await viewModel.PushPageToMasterDetailAsync(new BluetoothConnectionPage(false));
        }

        private async Task<bool> RequestStoragePermission()
        {
            // Only Granted counts as permission; every other status returns false.
            bool hasPermission = (await PermissionHelper.Instance.CheckAndRequestPermission(Plugin.Permissions.Abstractions.Permission.Storage)) == Plugin.Permissions.Abstractions.PermissionStatus.Granted;

            return hasPermission;
        }
    }
}
