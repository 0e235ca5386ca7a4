using System;
using System.Globalization;
using System.IO;
using System.Linq;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Shared;
using VelvoLio.Shared.Pages.App_Setting;
using VelvoLio.Shared.Pages.ContactTALRAREL;
using VelvoLio.Shared.Pages.Login;
using VelvoLio.Shared.ViewModels.App_Setting;
using VelvoLio.Shared.ViewModels.Dashboard;
using VelvoLio.Shared.ViewModels.Login;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace VelvoLio.Tests
{
    /// <summary>App settings (general, parameters) and contact support.</summary>
    public class AppSettingsTests
    {
        [Fact]
        public void GeneralSettingsAreShownChangedAndKeptForTheNextStart()
        {
            var app = AppDriver.StartLater();
            var page = OpenAppSetting(app);
            var vm = (GeneralSettingPageViewModel)page.BindingContext;
            var pickers = new[] { AppDriver.Find<Picker>(page, p => p.ItemsSource == vm.DelimiterList), AppDriver.Find<Picker>(page, p => p.ItemsSource != vm.DelimiterList) };
            Assert.Equal("COMMA (,)", pickers[0].SelectedItem);
            Assert.Equal("With Header", pickers[1].SelectedItem);
            Assert.False(AppDriver.Find<Switch>(page).IsToggled);

            pickers[0].SelectedItem = "TAB (\\t)";
            pickers[1].SelectedItem = "Without Header";
            AppDriver.Find<Switch>(page).IsToggled = true;

            var next = AppDriver.Start(keepFolders: true);
            Assert.True(next.RunUntil(() => next.CurrentPage is BluetoothConnectionPage), string.Join("\n", next.Printed));
            page = OpenAppSetting(next);
            vm = (GeneralSettingPageViewModel)page.BindingContext;
            Assert.Equal("TAB (\\t)", vm.SelectedCSVDelimitingChar);
            Assert.Equal("Without Header", vm.SelectedCSVExportType);
            Assert.True(vm.IsBluetoothDeviceAutoConnect);
            Assert.True(AppDriver.Find<Switch>(page).IsToggled);
            Assert.True(Preferences.Get("BluetoothAutoConnect", false));
        }

        [Fact]
        public void ParameterSettingsListEachSetsUnitsAndAChangedUnitIsKeptAndUsedByLiveData()
        {
            var app = AppDriver.StartConnected();
            OpenAppSetting(app);
            var tabs = (TabbedPage)((NavigationPage)((MasterDetailPage)Application.Current.MainPage).Detail).CurrentPage;
            var sets = tabs.Children.OfType<ParameterSettingPage>().Single();
            tabs.CurrentPage = sets;
            var list = ((ParameterSettingPageViewModel)sets.BindingContext).SensorSet;
            Assert.Equal(new[] { "Sonde", "Conductivity/Temperature", "ODO", "Turbidity", "fDOM", "pH/ORP", "Depth", "Wiper" }, list.Select(set => set.SensorSetName));

            // Each set in turn (Back between them), Conductivity/Temperature last.
            foreach (int i in Enumerable.Range(0, list.Count).OrderBy(i => i == 1))
            {
                if (app.CurrentPage is IntermediatePage)
                {
                    sets.Navigation.PopAsync();
                }
                Assert.True(app.RunUntil(() => app.CurrentPage == sets));
                app.Invoke(sets, "SensorList_ItemTapped", AppDriver.Find<ListView>(sets), new ItemTappedEventArgs(null, list[i], i));
                Assert.True(app.RunUntil(() => app.CurrentPage is IntermediatePage), list[i].SensorSetName + "\n" + string.Join("\n", app.Printed));
                Assert.All(((ParameterSettingPageViewModel)app.CurrentPage.BindingContext).ParametersList, p => Assert.False(string.IsNullOrEmpty(p.SelectedUnit)));
            }
            var page = app.CurrentPage;
            var parameters = ((ParameterSettingPageViewModel)page.BindingContext).ParametersList;
            Assert.Equal(new[] { "Temperature °C", "Conductivity μs/cm", "Salinity psu", "Resistivity ohms-cm", "Sigma kg/m³", "Sigma-T kg/m³" },
                parameters.Select(p => p.ParameterName + " " + p.SelectedUnit));

            // The user taps the unit of the Temperature row and picks °F.
            var row = (ViewCell)AppDriver.Find<ListView>(page).ItemTemplate.CreateContent();
            row.BindingContext = parameters[0];
            app.ActionSheetAnswer = (title, cancel, destruction, buttons) => buttons.Single(b => b == "°F");
            app.Invoke(page, "OnUnitChanged_Tapped", AppDriver.Find<StackLayout>(row.View, s => s.GestureRecognizers.Count > 0), EventArgs.Empty);
            Assert.True(app.RunUntil(() => parameters[0].SelectedUnit == "°F"), string.Join("\n", app.Printed));
            Assert.Contains("action sheet: Select Unit [°C, °F, K] -> °F", app.Printed);

            app.TapMenu("Dashboard");
            Assert.True(app.RunUntil(() => app.CurrentPage is LiveDataCollapsedStatus));
            var live = (LiveDataViewModel)app.CurrentPage.BindingContext;
            // The sonde reads about 21.5 °C.
            Assert.True(app.RunUntil(() => live.ListLiveData?.Any(p => p.ParamCode == 14 && p.Unit == "°F" && Math.Abs(double.Parse(p.ParamDisplayValue, CultureInfo.InvariantCulture) - 70.7) < 1) == true),
                string.Join(", ", live.ListLiveData?.Select(p => p.ParamCode + " " + p.ParamDisplayValue + " " + p.Unit) ?? new string[0]));
            Assert.Equal("°F", DBController.Instance.GetParameterDetails(new[] { 14 }).Single().SelectedUnit);
        }

        [Fact]
        public void ContactPageAndMenuCallAndEmailSupport()
        {
            var app = AppDriver.StartLater();
            app.TapMenu("Dashboard");
            Assert.True(app.RunUntil(() => app.CurrentPage is OfflinePage));
            var offline = app.CurrentPage;
            app.Invoke(offline, "OfflineItemSelected", null, new SelectedItemChangedEventArgs(((OfflinePageViewModel)offline.BindingContext).OfflineItems[4], 4));
            Assert.True(app.RunUntil(() => app.CurrentPage is ContactTALRARELPage), string.Join("\n", app.Printed));

            app.Invoke(app.CurrentPage, "call_Tapped", null, EventArgs.Empty);
            app.Invoke(app.CurrentPage, "email_Tapped", null, EventArgs.Empty);
            app.TapMenu("Contact TALRAREL", "Call TALRAREL Support");
            app.TapMenu("Contact TALRAREL", "Email TALRAREL Support");

            Assert.True(app.RunUntil(() => Directory.Exists(Outbox(app)) && Directory.GetFiles(Outbox(app)).Length == 2), string.Join("\n", app.Printed));
            Assert.Equal(new[] { "dial: +1 (555) 010-0100", "dial: +1 (555) 010-0199" }, app.Printed.Where(line => line.StartsWith("dial: ")));
            foreach (var file in Directory.GetFiles(Outbox(app)))
            {
                Assert.Equal("To: support@vendor.example\nSubject: TALRAREL Support\n\nSupport from Bralevo", File.ReadAllText(file).Replace("\r\n", "\n"));
            }
            Assert.IsType<ContactTALRARELPage>(app.CurrentPage);
        }

        private static string Outbox(AppDriver app)
        {
            return Path.Combine(app.AppData, "outbox");
        }

        private static Page OpenAppSetting(AppDriver app)
        {
            app.TapMenu("App Setting");
            Assert.True(app.RunUntil(() => app.CurrentPage is GeneralSettingPage), string.Join("\n", app.Printed));
            return app.CurrentPage;
        }
    }
}
