/*
 * Turns taps on menu headers and submenu labels into new pages and hands each page out through an
 * event, so a subscriber can show it as the detail page. A header with submenu items only shows or
 * hides that submenu; any other header, and every submenu label, picks a page by its title. Some
 * choices need a connected device or granted storage permission; if that fails or the title
 * matches no case, no page is built and nothing is raised. The page's binding context is expected
 * to be a MasterPageViewModel, which supplies the connection state and the call and email actions.
 */
using System;
using System.Threading.Tasks;

using VelvoLio.Common;
using VelvoLio.Models.Menu;
using VelvoLio.Shared.Helpers;
using VelvoLio.Shared.Pages.DeviceSetting;
using VelvoLio.Shared.Pages.Site_Management;
using VelvoLio.Shared.ViewModels;
using VelvoLio.Shared.ViewModels.Menu;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared.Pages.Menu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPage : ContentPage
    {
        /// <summary>
        /// Raised with the chosen page; showing it is left to subscribers, so with no subscriber a
        /// tap that builds a page has no visible effect.
        /// </summary>
        public event EventHandler<Page> NavigateDetailPageEvent;
        public MasterPage()
        {
            InitializeComponent();
        }

        private async void Header_Tapped(object sender, EventArgs e)
        {
            // The sender is the tapped StackLayout, and its binding context carries the header
            // entry.
            MenuHeader header = (sender as StackLayout).BindingContext as MenuHeader;

            // A null SubMenuItems makes this comparison false, so such a header navigates just as
            // one with an empty list does.
            if (header.SubMenuItems?.Count > 0)
            {
                header.IsSubMenuVisible = !header.IsSubMenuVisible;
            }
            else
            {
                Page page = null;
                MasterPageViewModel masterPageVM = BindingContext as MasterPageViewModel;

                // Titles must match exactly; any other title leaves page null.
                switch (header.Title)
                {
                    case "Dashboard":
                        if (masterPageVM.IsDeviceConnected)
                        {
                            page = new LiveDataCollapsedStatus();
                        }
                        else
                        {
                            page = new Login.OfflinePage();
                        }
                        break;
                    case "Device Setting":
                        // When no device is connected, no page is built here, whereas Dashboard
                        // falls back to the offline page.
                        if ((BindingContext as VMBase).IsDeviceConnected)
                        {
                            page = new DeviceSetting.DeviceSettingListPage();
                        }
                        break;
                    case "Deployment":
                        page = new Deployment.DeploymentTemplateList();
                        break;
                    case "App Setting":
                        // The permission request is awaited before the page is built; if it is not
                        // granted, page stays null.
                        if (await RequestStoragePermission())
                        {
                            page = new App_Setting.AppSettingTabbedPage();
                        }
                        break;
                }
                NavigatePage(page);
            }
        }

        private async void SubMenu_Tapped(object sender, EventArgs e)
        {
            SubMenu subMenu = (sender as Label).BindingContext as SubMenu;

            MasterPageViewModel masterPageVM = BindingContext as MasterPageViewModel;

            Page page = null;
            switch (subMenu.Title)
            {
                case "Import Sonde Data":
                    if (masterPageVM.IsDeviceConnected)
                    {
                        // Permission is asked for only after the connection check passes.
                        if (await RequestStoragePermission())
                        {
                            // This shared flag is set to true here and cleared by Manage Recorded
                            // Data, so it holds whichever of those two pages was opened last.
                            Common.Utility.Instance.IsImportData = true;
                            page = new ImportFileListView();
                        }
                    }
                    break;
                case "Transfer .bin file":
                    if (await RequestStoragePermission())
                    {                        
                        page = new TransferBinPage();
                    }
                    break;
                case "Manage Recorded Data":
                    if (await RequestStoragePermission())
                    {
                            Common.Utility.Instance.IsImportData = false;                        
                            page = new RecordedDataPage();
                    }
                    break;
                case "Manage Site":
                    if (await RequestStoragePermission())
                    {
                        page = new Site_Management.SiteManagementLandingPage(false, null, null);
                    }
                    break;
                case "Create Site":
                    if (await RequestStoragePermission())
                    {
                        page = new Site_Management.CreateSitePage();
                    }
                    break;
                case "Calibrate Sensor":
                    page = new CalibrationMainPage();
                    break;
                case "Calibrate Records":
                    page = new CalibrationRecordView();
                    break;
                case "Sensor Reminder":
                    page = new Calibration.CalibrateLandingPage();
                    break;
                case "Call TALRAREL Support":
                    // The call and email cases leave page null, so NavigatePage returns without
                    // raising the event.
                    masterPageVM.PlacePhoneCall("+1 (555) 010-0199");
                    break;
                case "Email TALRAREL Support":
                    masterPageVM.SendEmailFunction("support@vendor.example");
                    break;
            }          
            NavigatePage(page);
        }

        private void NavigatePage(Page page)
        {
            // This single null check covers failed conditions and unmatched titles from both tap
            // handlers.
            if (page == null)
            {
                return;
            }
            NavigateDetailPageEvent?.Invoke(this, page);
        }

        private async Task<bool> RequestStoragePermission()
        {
            // Only Granted counts as success; every other status yields false.
            return await PermissionHelper.Instance.CheckAndRequestPermission(Permission.Storage) == PermissionStatus.Granted;
        }
    }
}
