using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using VelvoLio.Common;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models;
using VelvoLio.Models.DatabaseModels;
using VelvoLio.Shared;
using VelvoLio.Shared.CustomControls;
using VelvoLio.Shared.Pages;
using VelvoLio.Shared.Pages.Dashboard;
using VelvoLio.Shared.ViewModels.Dashboard;
using VelvoLio.Shared.ViewModels.DataManagement;
using VelvoLio.Shared.ViewModels.DataModels;
using VelvoLio.Shared.ViewModels.Menu;
using VelvoLio.Shared.Views;
using Xamarin.Forms;
using XamForms.PickerView;
using Xunit;

namespace VelvoLio.Tests
{
    /// <summary>Live data on the dashboard of a connected sonde: readings, interval, edit parameters,
    /// record, wiper.</summary>
    public class LiveDataTests : IDisposable
    {
        public void Dispose()
        {
            AppDriver.EndRunning();
        }

        [Fact]
        public void DashboardListsEachParameterTheSondeReportsNamedAndInItsUnitAndRefreshes()
        {
            var (app, page, vm) = Dashboard();
            var first = vm.ListLiveData;

            var reported = app.Sonde.Modules.SelectMany(m => m.Codes.Select(c => (Code: c, m.Serial))).ToList();
            Assert.Equal(reported.Select(r => r.Code).Concat(new[] { 93, 97, 98, 65 }).OrderBy(c => c), first.Select(r => r.ParamCode).OrderBy(c => c));
            var stored = DBController.Instance.GetAllParameterList();
            foreach (var reading in first)
            {
                var row = stored.Single(p => p.ParameterCode == reading.ParamCode);
                Assert.Equal((row.ParameterName, row.SelectedUnit), (reading.ParamName, reading.Unit));
                if (reported.Any(r => r.Code == reading.ParamCode))
                {
                    // In its primary unit until the user picks another.
                    Shows(reading.RawValue, reading);
                }
            }
            Assert.Equal(stored.OrderBy(p => p.VisibilityOrder).Select(p => p.ParameterCode), first.Select(r => r.ParamCode));
            Assert.All(reported, r => Assert.Equal(r.Serial, first.First(l => l.ParamCode == r.Code).SerialNumber));
            Assert.Equal(first, vm.LiveDataCollection);
            // The next reading comes at the 1 s interval.
            Assert.True(app.RunUntil(() => vm.ListLiveData != first, 3));
        }

        [Fact]
        public void DerivedValuesFollowFromTheSondeReadings()
        {
            var (app, page, vm) = Dashboard();
            var readings = vm.ListLiveData;
            float conductivity = Reading(readings, 18).RawValue, salinity = Reading(readings, 19).RawValue,
                temperature = Reading(readings, 14).RawValue, psia = Reading(readings, 35).RawValue,
                saturation = Reading(readings, 9).RawValue, barometer = Reading(readings, 16).RawValue;

            Shows(1e6 / conductivity, Reading(readings, 93));
            Shows(saturation * 760 / barometer, Reading(readings, 65));
            Shows(CalculateSeaWaterDensity.Instance.CalculateSeawaterSigmaT(salinity, temperature), Reading(readings, 98));
            Shows(CalculateSeaWaterDensity.Instance.CalculateSeawaterSigma(salinity, temperature, psia * 0.0689476), Reading(readings, 97));
            // The seawater equation (UNESCO 1980) against its published check values: density - 1000 kg/m³.
            Assert.Equal(-0.03325, CalculateSeaWaterDensity.Instance.CalculateSeawaterSigmaT(0, 5), 5);
            Assert.Equal(23.34306, CalculateSeaWaterDensity.Instance.CalculateSeawaterSigmaT(35, 25), 5);
            Assert.Equal(62.53817, CalculateSeaWaterDensity.Instance.CalculateSeawaterSigma(35, 25, 1000), 5);
            Assert.Equal(44.12802, CalculateSeaWaterDensity.Instance.CalculateSeawaterSigma(0, 5, 1000), 5);
        }

        [Fact]
        public void ChangingTheIntervalChangesThePollingAndIsKeptForTheUser()
        {
            var (app, page, vm) = Dashboard();
            var picker = page.FindByName<NumbersPickerView>("pickerInterval");

            app.Invoke(page, "IntervalTime_Tapped", null, EventArgs.Empty);
            picker.Value = 0;
            app.Invoke(page, "btnSave_Clicked", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => app.Printed.Contains("alert: Alert | Please select an interval of at least one second -> OK")));
            Assert.Equal("00:00:01", vm.Interval);

            app.Invoke(page, "IntervalTime_Tapped", null, EventArgs.Empty);
            picker.Value = 3;
            app.Invoke(page, "btnSave_Clicked", null, EventArgs.Empty);
            Assert.Equal("00:00:03", vm.Interval);
            // Kept for the default user (nobody signed up).
            Assert.Equal("00:00:03", DBController.Instance.GetInterval(0));
            // A user without a preference row gets the default interval.
            Assert.Equal("00:00:01", DBController.Instance.GetInterval(99));
            int points = 0;
            var counter = new object();
            MessagingCenter.Subscribe<string>(counter, "LiveDataPoint", sender => points++);
            app.RunFor(6.5);
            MessagingCenter.Unsubscribe<string>(counter, "LiveDataPoint");
            // Every 3 s instead of every second.
            Assert.InRange(points, 1, 3);
        }

        [Fact]
        public void EditedParametersAreSavedAndTheDashboardFollows()
        {
            var (app, page, vm) = Dashboard();
            app.Invoke(page, "NavigateToEdit", page.FindByName<Label>("lblOpenEditView"), null);
            Assert.True(app.RunUntil(() => app.CurrentPage is EditLiveDataPage));
            var edit = (EditLiveDataPage)app.CurrentPage;
            var rows = ((EditLiveDataPageViewModel)edit.BindingContext).EditListLiveData;
            var list = ((Grid)edit.Content).Children.OfType<DraggableListView>().Single();
            Func<int, View> row = code => ((ViewCell)list.TemplatedItems[rows.ToList().FindIndex(p => p.ParameterCode == code)]).View;

            // Drag Resistivity onto the first row, hide Salinity, change the units of Temperature and Resistivity.
            var drag = row(93).GestureRecognizers.OfType<DragGestureRecognizer>().Single().SendDragStarting(row(93));
            row(14).GestureRecognizers.OfType<DropGestureRecognizer>().Single().SendDrop(new DropEventArgs(drag.Data.View)).Wait();
            Tap(row(19), "Eye");
            Tap(row(14), "editunit");
            edit.FindByName<ListView>("pickerUnits").SelectedItem = "°F";
            Tap(row(93), "editunit");
            edit.FindByName<ListView>("pickerUnits").SelectedItem = "kohms-cm";
            app.Invoke(edit, "Button_Clicked", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => app.CurrentPage is LiveDataCollapsedStatus));

            // The save runs in the background; the dashboard reloads the list when it is back.
            Assert.True(app.RunUntil(() => vm.ListLiveData[0].ParamCode == 93));
            var stored = DBController.Instance.GetAllParameterList().OrderBy(p => p.VisibilityOrder).ToList();
            Assert.Equal(new[] { 93, 14, 18 }, stored.Take(3).Select(p => p.ParameterCode));
            Assert.Equal((false, 100001), stored.Where(p => p.ParameterCode == 19).Select(p => (p.IsVisible, p.VisibilityOrder)).Single());
            Assert.Equal(new[] { "kohms-cm", "°F" }, stored.Take(2).Select(p => p.SelectedUnit));
            var shown = vm.ListLiveData;
            Assert.Equal(stored.Where(p => p.IsVisible).Select(p => p.ParameterCode), shown.Select(r => r.ParamCode));
            Assert.Equal(new[] { "kohms-cm", "°F" }, shown.Take(2).Select(r => r.Unit));
            Shows(1000 / Reading(shown, 18).RawValue, shown[0]);
            Shows(Reading(shown, 14).RawValue * 1.8 + 32, shown[1]);
        }

        [Fact]
        public void RecordingsWriteCsvFilesWithTheReadingsAndTheSiteThatShowInRecordedData()
        {
            var first = AppDriver.StartConnected();
            DBController.Instance.SaveSite(new List<Site> { new Site { SiteName = "North Bank" }, new Site { SiteName = "South Bank" } });
            // The user creates the sites elsewhere and comes back to the dashboard.
            first.TapMenu("Site Management", "Manage Site");
            Assert.True(first.RunUntil(() => !(first.CurrentPage is LiveDataCollapsedStatus)));
            first.TapMenu("Dashboard");
            var (app, page, vm) = Dashboard(first);
            page.FindByName<Picker>("pickerPopup").SelectedIndex = 1;
            var footer = page.FindByName<FooterView>("footerView");
            var continuous = footer.FindByName<Image>("ContinuousRecording");
            string folder = Path.Combine(app.Storage, "Data Management");

            app.Invoke(footer, "SingleRecording_Tapped", null, EventArgs.Empty);
            Assert.Equal(("Recorded", true), (vm.RecordingText, vm.ToastVisible));
            Assert.True(app.RunUntil(() => !vm.ToastVisible));
            var single = Directory.GetFiles(folder).Single();
            app.RunFor(1);

            app.Invoke(footer, "ContinuousRecording_Tapped", null, EventArgs.Empty);
            Assert.Equal(("Recording", true), (vm.RecordingText, vm.ToastVisible));
            Assert.True(app.RunUntil(() => ((FileImageSource)continuous.Source).File == "StopRecording.png"));
            app.RunFor(2.5);
            app.Invoke(footer, "ContinuousRecording_Tapped", null, EventArgs.Empty);
            Assert.Equal(("continiousblue.png", false), (((FileImageSource)continuous.Source).File, vm.ToastVisible));
            Assert.True(app.RunUntil(() => Directory.GetFiles(folder).Length == 2));

            var lines = File.ReadAllLines(single);
            var header = lines[7].Split(',');
            Assert.Equal("South Bank", lines[8].Split(',')[3]);
            Assert.Equal(",,,INSTRUMENT NAME:,MySonde", lines[5]);
            Assert.Equal(vm.ListLiveData.Select(r => $"{r.ParamCode} ( {r.PrimaryUnit} )"), header.Skip(4));
            float conductivity = float.Parse(lines[8].Split(',')[Array.IndexOf(header, "18 ( μs/cm )")], CultureInfo.InvariantCulture);
            Assert.InRange(conductivity, 519f, 521.5f);
            var recording = File.ReadAllLines(Directory.GetFiles(folder).Single(f => f != single));
            Assert.InRange(recording.Length - 8, 3, 5);
            Assert.All(recording.Skip(8), line => Assert.Equal("South Bank", line.Split(',')[3]));

            app.TapMenu("Data Management", "Manage Recorded Data");
            Assert.True(app.RunUntil(() => app.CurrentPage is RecordedDataPage));
            var recorded = (RecordedDataPageViewModel)app.CurrentPage.BindingContext;
            Assert.True(app.RunUntil(() => recorded.ListDeviceFileData?.Count == 2 && app.CurrentPage is RecordedDataPage));
            Assert.Equal(new[] { 1, recording.Length - 8 }, recorded.ListDeviceFileData.Select(f => f.DataSetNumber).OrderBy(n => n));
            Assert.All(recorded.ListDeviceFileData, f => Assert.Equal(("South Bank", "MySonde"), (f.SiteName, f.InstrumentName)));
        }

        [Fact]
        public void RecordedNumbersKeepTheirDecimalPointOnAPhoneThatWritesDecimalCommas()
        {
            var phoneCulture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var reading = new LiveDataModel { ParamCode = 18, PrimaryUnit = "μs/cm", RawValue = 520.25f, ParamValue = 520.25f };
                var records = Enumerable.Repeat(new ExportDataModel { SelectedLake = "North Bank", LiveDataModels = new List<LiveDataModel> { reading } }, 2).ToList();
                var lines = new ExportDataToCSV().GetHeaderAndDataAsText(records).Split(Environment.NewLine);
                Assert.Equal(",,,MEAN VALUE:,520.2500", lines[3]);
                Assert.Equal(",,,North Bank,520.25", lines.Last());
            }
            finally
            {
                CultureInfo.CurrentCulture = phoneCulture;
            }
        }

        [Fact]
        public void WiperStartsAWipeAndTheFooterShowsWipingUntilTheStatusComes()
        {
            var (app, page, vm) = Dashboard();
            var footer = page.FindByName<FooterView>("footerView");

            app.Invoke(footer, "Wiper_Tapped", null, EventArgs.Empty);
            Assert.Equal(("Wiping", true, "wiper_disabled.png"), (vm.RecordingText, vm.ToastVisible, vm.WiperSource));
            Assert.True(app.RunUntil(() => app.Sonde.WiperStarts == 1));
            // The start is answered; the status is read on the next tick.
            Assert.Equal("Wiping", vm.RecordingText);
            Assert.True(LiveDataController.Instance.IsBusy);
            Assert.True(app.RunUntil(() => !vm.ToastVisible, 3));
            Assert.Equal((string.Empty, "wiper.png", false), (vm.RecordingText, vm.WiperSource, LiveDataController.Instance.IsBusy));
            var before = vm.ListLiveData;
            Assert.True(app.RunUntil(() => vm.ListLiveData != before, 3));
            Assert.Equal(1, app.Sonde.WiperStarts);
        }

        [Fact]
        public void OpeningTheSideMenuOnTheDashboardLeavesLiveDataRunning()
        {
            var (app, page, vm) = Dashboard();
            var shell = (MasterDetailPage)Application.Current.MainPage;
            var menu = (MasterPageViewModel)shell.BindingContext;

            app.Invoke(page, "OpenMainMenu_Tapped", null, EventArgs.Empty);
            Assert.True(shell.IsPresented);
            Assert.True(app.RunUntil(() => menu.BatteryPercentage == "87%" && menu.Memory == "76.54%"));
            shell.IsPresented = false;
            var before = vm.ListLiveData;

            Assert.True(app.RunUntil(() => vm.ListLiveData != before, 3));
        }

        [Fact]
        public void TappingTheSondeTypeShowsTheInstrumentDetails()
        {
            var (app, page, vm) = Dashboard();
            Assert.Equal("EXO2", vm.DeviceTypeName);

            app.Invoke(page, "SondeType_Tapped", null, EventArgs.Empty);

            Assert.True(app.RunUntil(() => app.CurrentPage is ConnectionsPage));
            var details = (ConnectionsPageViewModel)app.CurrentPage.BindingContext;
            Assert.True(app.RunUntil(() => details.Memory != null));
            Assert.Equal(("EXO2", app.Sonde.Modules[0].Serial, "MySonde", "2.10.3", "87%"),
                (details.DeviceTypeName, details.SerialNumber, details.InstrumentID, details.FirmwareVersion, details.BatteryPercentage));
        }

        /// <summary>A later start connected to the sonde, on the dashboard with its first readings.</summary>
        private static (AppDriver, LiveDataCollapsedStatus, LiveDataViewModel) Dashboard(AppDriver app = null)
        {
            app = app ?? AppDriver.StartConnected();
            Assert.True(app.RunUntil(() => app.CurrentPage is LiveDataCollapsedStatus));
            var page = (LiveDataCollapsedStatus)app.CurrentPage;
            var vm = (LiveDataViewModel)page.BindingContext;
            Assert.True(app.RunUntil(() => vm.ListLiveData != null, 15), string.Join("\n", app.Printed));
            return (app, page, vm);
        }

        private static LiveDataModel Reading(IEnumerable<LiveDataModel> readings, int code)
        {
            return readings.Single(r => r.ParamCode == code);
        }

        /// <summary>The reading shows the value, rounded to the decimals it shows.</summary>
        private static void Shows(double expected, LiveDataModel reading)
        {
            string text = reading.ParamDisplayValue;
            int decimals = text.Contains('.') ? text.Length - text.IndexOf('.') - 1 : 0;
            Assert.True(Math.Abs(expected - double.Parse(text, CultureInfo.InvariantCulture)) <= 0.5001 * Math.Pow(10, -decimals), $"{reading.ParamName}: {text}, expected {expected}");
        }

        /// <summary>The user taps the image (by its file name) in a row of the edit list.</summary>
        private static void Tap(View row, string imageFile)
        {
            var images = ((Grid)row).Children.Concat(((Grid)row).Children.OfType<StackLayout>().SelectMany(s => s.Children)).OfType<Image>();
            var image = images.Single(i => ((FileImageSource)i.Source).File.StartsWith(imageFile));
            image.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(image);
        }
    }
}
