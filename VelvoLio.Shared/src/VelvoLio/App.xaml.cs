/*
 * Sets up the Xamarin.Forms application and drives its lifecycle. The constructor hooks a handler
 * that writes unhandled exceptions out through the export service, fixes the culture to English,
 * records version tracking and then picks the root page from launch history and a stored
 * preference. OnStart starts App Center crash reporting, asks for a location fix and clears a
 * temporary folder in the background. OnResume disconnects a device left on a lone LandingPage and
 * asks for a location again. The static helpers close or reset pages on the shown navigation,
 * which is the master-detail page's Detail navigation when one is the main page.
 */
using VelvoLio.Common;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Interface;
using VelvoLio.Interfaces;
using VelvoLio.Localization;
using VelvoLio.Localization.Resx;
using VelvoLio.Shared;
using VelvoLio.Shared.Helpers;
using VelvoLio.Shared.Pages.Login;
using VelvoLio.Shared.Pages.Menu;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Plugin.Permissions.Abstractions;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelvoLio
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            // Subscribed before the remaining startup steps, so exceptions that go unhandled from
            // here on are written out as a report.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Xamarin.Forms.DataGrid.DataGridComponent.Init();
            // The culture is English whatever the device language, and SetLocale applies it only
            // on iOS and Android.
            SetLocale(localeKey: "en");
            // Track must run before NavigateToMainPage reads IsFirstLaunchEver.
            VersionTracking.Track();
            NavigateToMainPage();
        }

        private void NavigateToMainPage()
        {
            // A first launch ever goes to sign-up, a stored RequireUserLogin of true goes to
            // sign-in, and anything else opens the master page with a Bluetooth connection page as
            // detail; Preferences.Get yields false when the key is absent.
            if (VersionTracking.IsFirstLaunchEver)
            {
                MainPage = new NavigationPage(new SignUpPage());
            }
            else if (Preferences.Get("RequireUserLogin", false))
            {
                MainPage = new NavigationPage(new SignInPage());
            }
            else MainPage = new BralevoMasterDetailPage()
            {
                Detail = new NavigationPage(new BluetoothConnectionPage(false)),
            };
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Stack trace, source and message are joined with "*    *" into one text; the file
            // name carries a timestamp to the second, with hh being the 12-hour clock.
            var exceptionMessage = (e.ExceptionObject as Exception).StackTrace + "*    *" + (e.ExceptionObject as Exception).Source + "*    *" + (e.ExceptionObject as Exception).Message + "*    *";
            var fileName = "BralevoMobile Crash Report - " + DateTime.Now.ToString("ddMMyyyyhhmmss") + ".txts";
            DependencyService.Get<IExport>().ExportToCSV(new StringBuilder(exceptionMessage), fileName);
        }

        private async Task SetCurrentLocation()
        {
            try
            {
                // When GPS is off the user is asked first, and choosing OK opens the GPS setting
                // before the fix is requested.
                if (!DependencyService.Get<ISettingsService>().IsGpsRunning())
                {
                    bool answer = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Need location", "Bralevo needs to access device Location.", "OK", "Cancel");
                    if (answer)
                    {
                        DependencyService.Get<ISettingsService>().EnableGPSsetting();
                    }
                }
                var cts = new System.Threading.CancellationTokenSource();
                var token = cts.Token;
                // Best accuracy with a 120-second timeout; a permission failure shows a toast, and
                // other failures are caught so start and resume carry on.
                var location = await Xamarin.Essentials.Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Best, TimeSpan.FromSeconds(120)));


            }
            catch (FeatureNotSupportedException)
            {
                // Handle not supported on device exception
            }
            catch (FeatureNotEnabledException)
            {
                // Handle not enabled on device exception
            }
            catch (PermissionException pEx)
            {
                DependencyService.Get<IMessage>().ShowToastMessage("Need Location Permission");

                // Handle permission exception
            }
            catch (Exception ex)
            {
                // Unable to get location
            }
        }

        private void SetLocale(string localeKey)
        {
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                // CreateSpecificCulture turns a neutral key such as "en" into a specific culture
                // for both the resources and the platform localizer.
                CultureInfo ci = CultureInfo.CreateSpecificCulture(localeKey);
                BralevoResources.Culture = ci;
                DependencyService.Get<ILocalize>().SetLocale(ci);
            }
        }

        protected override void OnStart()
        {
            AppCenter.Start("android={APP_CENTER_SECRET}", typeof(Crashes));
            // Not awaited, so OnStart returns while the alert and location request continue.
            SetCurrentLocation();

            // Deletion runs on a thread-pool thread so file work does not hold up start.
            Task.Run(async () =>
            {
                await DeleteDirectoryAsync();
            });
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
            if (Utility.Instance.CurrentDeviceType == DeviceType.NoDevice)
            {
                return;
            }
            // Only a stack holding a single LandingPage with no live data model counts as an idle
            // connection to drop.
            if (LiveDataController.Instance.liveDataModelNew == null
                       && Current.MainPage.Navigation.NavigationStack != null
                       && Current.MainPage.Navigation.NavigationStack.Count == 1)
            {
                if (Current.MainPage.Navigation.NavigationStack[0] is LandingPage currentPage)
                {
                    (currentPage.BindingContext as Shared.ViewModels.Dashboard.MainPageViewModel)?.DisconnectCommand.Execute(null);
                    // Resetting the device type makes later resumes return early until a device is
                    // set again.
                    Utility.Instance.CurrentDeviceType = DeviceType.NoDevice;
                }
            }

            SetCurrentLocation();
        }

        /// <summary>
        /// Closes the shown page of the given type name, or the tabbed page holding it as a tab.
        /// </summary>
        public static void StopActiveConnectionPage(string pageTypeName)
        {
            var navigation = ShownNavigation();
            // A page matches by runtime type name, or as a TabbedPage with a child of that name;
            // for a stack [Landing, Tabbed{Live, Graph}] and "Graph", the TabbedPage matches.
            var page = navigation.NavigationStack.LastOrDefault(p => p.GetType().Name == pageTypeName
                || (p is TabbedPage tabbed && tabbed.Children.Any(c => c.GetType().Name == pageTypeName)));
            if (page == null)
            {
                return;
            }
            // The top page is popped so the shown page changes; a page lower down is removed
            // without changing what is shown.
            if (page == navigation.NavigationStack.Last())
            {
                navigation.PopAsync();
            }
            else
            {
                navigation.RemovePage(page);
            }
        }

        /// <summary>
        /// Shows the first tab of the tabbed page on top of the shown navigation, if there is one.
        /// </summary>
        public static void ShowTabbedPage()
        {
            // Acts only when the top page is a TabbedPage with at least one child.
            if (ShownNavigation().NavigationStack.LastOrDefault() is TabbedPage tabbed && tabbed.Children.Any())
            {
                tabbed.CurrentPage = tabbed.Children[0];
            }
        }

        private static INavigation ShownNavigation()
        {
            // Pages of a master-detail main page are pushed inside its Detail, so that navigation
            // is used; otherwise the main page's own.
            return (Current.MainPage as MasterDetailPage)?.Detail.Navigation ?? Current.MainPage.Navigation;
        }

        private async Task DeleteDirectoryAsync()
        {
            var currentStatus = await PermissionHelper.Instance.CheckPermission(Permission.Storage);
            // Without granted storage permission nothing is deleted.
            if (currentStatus == PermissionStatus.Granted)
            {
                var path = DependencyService.Get<IExport>().RootFilePath(".Temp");
                if (Directory.Exists(path))
                {
                    // Recursive delete removes the folder with all its contents.
                    Directory.Delete(path, recursive: true);
                }
            }
        }
    }
}
