using System;
using System.Linq;
using Android.Bluetooth;
using VelvoLio.AndroidBTFramework.Controller;
using VelvoLio.Common;
using VelvoLio.Controller;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models.Domain.Enums;
using VelvoLio.Shared;
using VelvoLio.Shared.Pages.Dashboard;
using VelvoLio.Shared.Pages.Login;
using VelvoLio.Shared.Pages.Menu;
using VelvoLio.Shared.ViewModels.Dashboard;
using VelvoLio.Shared.ViewModels.DataModels;
using VelvoLio.Shared.ViewModels.Login;
using VelvoLio.Shared.ViewModels.Menu;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace VelvoLio.Tests
{
    /// <summary>Scan, connect, auto-connect, connection details, disconnect, interruption.</summary>
    public class ConnectTests : IDisposable
    {
        private const string SondeName = "talrarel Sonde 19A054320";

        public void Dispose()
        {
            AppDriver.EndRunning();
        }

        [Fact]
        public void TheScanListsTheSondeRescanScansAgainAndATapConnectsAndShowsLiveData()
        {
            var app = StartLater();
            var viewModel = (BluetoothConnectionPageViewModel)app.CurrentPage.BindingContext;
            Assert.Equal(SondeName, Assert.Single(viewModel.ListDeviceName).DeviceName);

            // Rescan: out of range the list comes back empty, in range the sonde is listed again.
            app.Sonde.GoOutOfRange();
            viewModel.GetDevicesCommand.Execute(null);
            app.RunFor(1);
            Assert.Empty(viewModel.ListDeviceName);
            BluetoothAdapter.AddDeviceInRange(app.Sonde.Device);
            viewModel.GetDevicesCommand.Execute(null);
            Assert.True(app.RunUntil(() => viewModel.ListDeviceName.Count == 1));

            app.Invoke(app.CurrentPage, "lvDevices_ItemTapped", null, new ItemTappedEventArgs(null, viewModel.ListDeviceName[0], 0));

            Assert.True(ShowsReadings(app), string.Join("\n", app.Printed));
            Assert.Equal(CommunicationStatus.Connected, CommunicationController.Instance.CurrentCommunicationStatus);
            var network = ApplicationState.Instance.DeviceNetwork;
            Assert.Equal(app.Sonde.Modules.Select(module => module.Serial), network.Select(device => device.SerialNumber));
            Assert.Equal("1.5.2", network[0].CompositeModelInfo);
            Assert.Equal("MySonde", network[0].InstrumentId);
            Assert.Equal(QCValue.Good, ApplicationState.Instance.GetQcForDevices());
            Assert.Equal(SondeDeploymentStatus.Undeployed, ApplicationState.Instance.GetSondeDeploymentStatus());
            Assert.Equal(SondeName, DBController.Instance.GetLastConnectedEXOdevice(0));
        }

        [Fact]
        public void AFailedConnectSaysSoAndStaysOnTheBluetoothPage()
        {
            var app = StartLater();
            var viewModel = (BluetoothConnectionPageViewModel)app.CurrentPage.BindingContext;
            app.Sonde.GoOutOfRange();

            app.Invoke(app.CurrentPage, "lvDevices_ItemTapped", null, new ItemTappedEventArgs(null, viewModel.ListDeviceName[0], 0));

            Assert.True(app.RunUntil(() => app.Printed.Contains("alert: Alert | Unable to connect to " + SondeName + " -> OK")), string.Join("\n", app.Printed));
            Assert.IsType<BluetoothConnectionPage>(app.CurrentPage);
            Assert.NotEqual(CommunicationStatus.Connected, CommunicationController.Instance.CurrentCommunicationStatus);
            Assert.NotEqual(SondeName, DBController.Instance.GetLastConnectedEXOdevice(0));

            // Back in range, Rescan and a second tap connect.
            BluetoothAdapter.AddDeviceInRange(app.Sonde.Device);
            viewModel.GetDevicesCommand.Execute(null);
            Assert.True(app.RunUntil(() => viewModel.ListDeviceName.Count == 1));
            app.Invoke(app.CurrentPage, "lvDevices_ItemTapped", null, new ItemTappedEventArgs(null, viewModel.ListDeviceName[0], 0));
            Assert.True(ShowsReadings(app), string.Join("\n", app.Printed));
        }

        [Fact]
        public void WithAutoConnectOnTheNextStartConnectsToTheLastDevice()
        {
            var first = AppDriver.StartConnected();
            Assert.True(ShowsReadings(first));
            Preferences.Set("BluetoothAutoConnect", true);

            var app = AppDriver.Start(keepFolders: true);

            Assert.True(ShowsReadings(app), string.Join("\n", app.Printed));
            Assert.Equal(SondeName, ApplicationState.Instance.ConnectedDeviceBluetoothName);
            Assert.Equal(CommunicationStatus.Connected, CommunicationController.Instance.CurrentCommunicationStatus);
        }

        [Fact]
        public void TheFooterAndConnectionsPageShowTheSondeAndTheFooterShowsNotConnectedWithoutIt()
        {
            var app = StartLater();
            var shell = (BralevoMasterDetailPage)Application.Current.MainPage;
            var footer = (MasterPageViewModel)shell.BindingContext;
            shell.IsPresented = true;
            Assert.Equal("Not Connected", footer.DeviceTypeSerialNumber);
            Assert.Equal(new[] { "N/A", "N/A", "N/A", "N/A" }, new[] { footer.BatteryPercentage, footer.Memory, footer.QCText, footer.DeployedStatus });
            shell.IsPresented = false;
            app = AppDriver.StartConnected();
            shell = (BralevoMasterDetailPage)Application.Current.MainPage;
            footer = (MasterPageViewModel)shell.BindingContext;
            Assert.True(ShowsReadings(app));
            app.RunFor(3);

            shell.IsPresented = true;

            Assert.True(app.RunUntil(() => footer.MemoryStatus == "SD100.png"), footer.MemoryStatus);
            Assert.Equal("EXO2 | Serial No. 19A054320", footer.DeviceTypeSerialNumber);
            Assert.Equal("87%", footer.BatteryPercentage);
            Assert.Equal("battery90.png", footer.BatteryCapacity);
            Assert.Equal("76.54%", footer.Memory);
            Assert.Equal("SmartQC", footer.QCText);
            Assert.Equal("Idle", footer.DeployedStatus);
            shell.IsPresented = false;

            app.Invoke(app.CurrentPage, "SondeType_Tapped", null, EventArgs.Empty);

            Assert.True(app.RunUntil(() => app.CurrentPage is ConnectionsPage));
            var details = (ConnectionsPageViewModel)app.CurrentPage.BindingContext;
            Assert.True(app.RunUntil(() => details.MemoryStatus == "SD100.png"), details.MemoryStatus);
            Assert.Equal(new[] { "EXO2", "19A054320", "MySonde", "2.10.3", "87%", "76.54%", "N/A" },
                new[] { details.DeviceTypeName, details.SerialNumber, details.InstrumentID, details.FirmwareVersion, details.BatteryPercentage, details.Memory, details.DeploymentStatus });
        }

        [Fact]
        public void DisconnectDropsTheLinkResetsTheStateAndReturnsToTheBluetoothPage()
        {
            var app = AppDriver.StartConnected();
            Assert.True(ShowsReadings(app));
            app.Invoke(app.CurrentPage, "SondeType_Tapped", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => app.CurrentPage is ConnectionsPage));

            ((ConnectionsPageViewModel)app.CurrentPage.BindingContext).DisconnectCommand.Execute(null);

            Assert.True(app.RunUntil(() => app.CurrentPage is BluetoothConnectionPage));
            Assert.Equal(CommunicationStatus.Disconnected, CommunicationController.Instance.CurrentCommunicationStatus);
            Assert.Null(ApplicationState.Instance.DeviceNetwork);
            Assert.False(AndroidBluetoothController.btSocket?.IsConnected ?? false);
            // Opened by a disconnect, the page does not connect on its own.
            Assert.False(((BluetoothConnectionPageViewModel)app.CurrentPage.BindingContext).ConnectAutomatically);
            Assert.Equal("Not Connected", ((MasterPageViewModel)Application.Current.MainPage.BindingContext).DeviceTypeSerialNumber);
            app.TapMenu("Dashboard");
            Assert.True(app.RunUntil(() => app.CurrentPage is OfflinePage));
        }

        [Fact]
        public void ALostLinkIsReportedAndResetsTheStateAndTheSondeCanBeConnectedAgain()
        {
            var app = AppDriver.StartConnected();
            Assert.True(ShowsReadings(app));
            var live = (LiveDataViewModel)app.CurrentPage.BindingContext;

            app.Sonde.GoOutOfRange();

            string told = "alert: Alert | Connection with '" + SondeName + "' interrupted. -> OK";
            Assert.True(app.RunUntil(() => app.Printed.Contains(told)), string.Join("\n", app.Printed));
            Assert.True(live.IsConnectionInterrupted);
            Assert.Equal(CommunicationStatus.Disconnected, CommunicationController.Instance.CurrentCommunicationStatus);
            Assert.Null(ApplicationState.Instance.DeviceNetwork);
            Assert.Equal(string.Empty, ApplicationState.Instance.ConnectedDeviceBluetoothName);

            // Back in range, the live page's polling does not reopen the lost link behind the user's back.
            BluetoothAdapter.AddDeviceInRange(app.Sonde.Device);
            app.RunFor(2.5);
            Assert.False(AndroidBluetoothController.btSocket?.IsConnected ?? false);

            // The user connects again: Dashboard (offline), Scan, tap the sonde.
            app.TapMenu("Dashboard");
            Assert.True(app.RunUntil(() => app.CurrentPage is OfflinePage));
            app.Invoke(app.CurrentPage, "btnScanClicked", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => (app.CurrentPage.BindingContext as BluetoothConnectionPageViewModel)?.ListDeviceName.Count > 0));
            var devices = ((BluetoothConnectionPageViewModel)app.CurrentPage.BindingContext).ListDeviceName;
            app.Invoke(app.CurrentPage, "lvDevices_ItemTapped", null, new ItemTappedEventArgs(null, devices[0], 0));
            Assert.True(ShowsReadings(app), string.Join("\n", app.Printed));
            Assert.Equal(8, ApplicationState.Instance.DeviceNetwork.Count);

            // Bluetooth turned off is reported the same way, once.
            BluetoothAdapter.DefaultAdapter.Disable();
            try
            {
                Assert.True(app.RunUntil(() => app.Printed.Count(line => line == told) == 2));
                app.RunFor(0.5);
                Assert.Equal(2, app.Printed.Count(line => line == told));
                Assert.Null(ApplicationState.Instance.DeviceNetwork);

                // The live page's sonde type still opens the connection details, now without a device.
                app.Invoke(app.CurrentPage, "SondeType_Tapped", null, EventArgs.Empty);
                Assert.True(app.RunUntil(() => app.CurrentPage is ConnectionsPage));
                var details = (ConnectionsPageViewModel)app.CurrentPage.BindingContext;
                Assert.True(app.RunUntil(() => details.Memory == "N/A"));
                Assert.Equal("N/A", details.DeploymentStatus);
                Assert.Null(details.SerialNumber);
            }
            finally
            {
                BluetoothAdapter.DefaultAdapter.Enable();
            }
        }

        [Fact]
        public void TheLandingPageScansConnectsShowsLiveDataImportsAndDisconnects()
        {
            var app = StartLater();
            var landing = new LandingPage();
            var viewModel = (MainPageViewModel)landing.BindingContext;
            ((BralevoMasterDetailPage)Application.Current.MainPage).Detail = new NavigationPage(landing);

            viewModel.GetDevicesCommand.Execute(null);
            Assert.True(app.RunUntil(() => viewModel.ListDeviceName?.Count > 0 && viewModel.IsListVisible));
            Assert.Equal(SondeName, viewModel.ListDeviceName[0].DeviceName);
            viewModel.SelectedDevice = viewModel.ListDeviceName[0];
            app.Invoke(landing, "lvDevices_ItemTapped", null, new ItemTappedEventArgs(null, viewModel.SelectedDevice, 0));
            Assert.True(app.RunUntil(() => viewModel.IsConnected, 20), string.Join("\n", app.Printed));
            Assert.True(viewModel.IsDisconnectVisible);
            Assert.Equal(8, ApplicationState.Instance.DeviceNetwork.Count);

            app.Invoke(landing, "btnShowLiveNoStatus_Clicked", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => app.CurrentPage is LiveDataCollapsedStatus));
            landing.Navigation.PopAsync();
            Assert.True(app.RunUntil(() => app.CurrentPage == landing));

            app.Invoke(landing, "btnReadFromDevice_Clicked", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => app.CurrentPage is ImportFileListView));
            Assert.True(Utility.Instance.IsImportData);

            viewModel.DisconnectCommand.Execute(null);
            Assert.Equal(CommunicationStatus.Disconnected, CommunicationController.Instance.CurrentCommunicationStatus);
            Assert.False(viewModel.IsConnected);
            viewModel.ImportDataFromExoDevice();
            Assert.True(app.RunUntil(() => app.Printed.Contains("alert: Alert | Please connect to a device first. -> OK")));
        }

        /// <summary>The live data dashboard shows readings (so its loading is over).</summary>
        private static bool ShowsReadings(AppDriver app)
        {
            return app.RunUntil(() => (app.CurrentPage?.BindingContext as LiveDataViewModel)?.ListLiveData?.Count > 0, 20);
        }

        /// <summary>A later start: the Bluetooth page's scan has listed the sonde.</summary>
        private static AppDriver StartLater()
        {
            var app = AppDriver.StartLater();
            Assert.True(app.RunUntil(() => ((app.CurrentPage as BluetoothConnectionPage)?.BindingContext as BluetoothConnectionPageViewModel)?.ListDeviceName.Count > 0));
            return app;
        }
    }
}
