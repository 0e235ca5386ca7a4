using System;
using System.Collections.Generic;
using System.Linq;
using VelvoLio.Controller;
using VelvoLio.Common;
using VelvoLio.Interface;
using VelvoLio.Models.Domain.Common;
using VelvoLio.Models.ResponseModels;
using VelvoLio.Shared.Pages.DeviceSetting;
using VelvoLio.Shared.ViewModels.DataModels;
using VelvoLio.Shared.ViewModels.DeviceSetting;
using Xamarin.Forms;
using Xunit;

namespace VelvoLio.Tests
{
    /// <summary>The user lists the devices of the network (menu "Device Setting"), opens one, and reads and
    /// changes its settings on the sonde.</summary>
    public class DeviceSettingsTests
    {
        [Fact]
        public void TheListShowsEachDeviceOfTheNetwork()
        {
            var app = AppDriver.StartConnected();

            var list = OpenList(app);

            Assert.Equal(app.Sonde.Modules.Select(m => m.Serial), list.DeviceCollections.Select(d => d.SerialNumber));
            Assert.Equal(new[] { HardwareType.EXO_Sonde_2, HardwareType.Conductivity, HardwareType.Optical_DO, HardwareType.Turbidity,
                HardwareType.fDOM, HardwareType.PH_ORP, HardwareType.Depth_Non_Vented_0_10m, HardwareType.Wiper }, list.DeviceCollections.Select(d => d.HardwareType));
        }

        [Fact]
        public void SondeInstrumentIdDateAndTimeAreSavedAndReadBackAndTheAveragingModeIsKept()
        {
            var app = AppDriver.StartConnected();
            var sonde = app.Sonde.Modules[0];
            // The sonde averages in mode 2 (set before the page opens).
            var set = new CommandExecutor(CommunicationController.Instance).ExecuteSetAsync(new List<ICommandInfo>
            {
                new CommandInfo { Variable = 41, DeviceMeasurement = new byte[] { 0, 0 }, DestinationAddress = sonde.Address, Data = new List<byte> { 2 } }
            });
            Assert.True(app.RunUntil(() => set.IsCompleted));
            var vm = Open(app, sonde.Serial);
            Assert.Equal("MySonde", vm.SondeID);

            vm.SondeID = "River-1";
            vm.SondeDate = "03-04-2025";
            vm.SondeTime = "01:02:03 PM";
            Save(app);

            Assert.Equal("River-1", app.Sonde.SondeId);
            Assert.Equal(new byte[] { 2 }, app.Sonde.Register(sonde, 0, 0, 41));
            Assert.Equal("River-1", ApplicationState.Instance.DeviceNetwork[0].InstrumentId);
            vm = Open(app, sonde.Serial);
            Assert.Equal("River-1", vm.SondeID);
            Assert.Equal("03-04-2025", vm.SondeDate);
            Assert.StartsWith("01:02:0", vm.SondeTime);
        }

        [Fact]
        public void ConductivityReferenceTemperatureTempcoAndTdsFactorAreSavedAndReadBack()
        {
            var app = AppDriver.StartConnected();
            var cond = app.Sonde.Modules[1];
            var vm = Open(app, cond.Serial);
            Assert.Equal((1, 0.65f, 1.91f), (vm.ReferenceTemp, vm.TDSConversion, vm.SpCondTemp));

            // The user checks the 20 ℃ row and types the two factors.
            vm.ReferenceTemps[0].IsSelected = true;
            vm.TDSConversion = 0.7f;
            vm.SpCondTemp = 2.05f;
            Save(app);

            vm = Open(app, cond.Serial);
            Assert.Equal((0, 0.7f, 2.05f), (vm.ReferenceTemp, vm.TDSConversion, vm.SpCondTemp));
            Assert.True(vm.ReferenceTemps[0].IsSelected);
            Assert.False(vm.ReferenceTemps[1].IsSelected);
        }

        [Fact]
        public void OpticalDoKValuesAndCapSerialAreSavedOnlyWithTheirChecksumAndReadBack()
        {
            var app = AppDriver.StartConnected();
            var odo = app.Sonde.Modules[2];
            var vm = Open(app, odo.Serial);
            var page = (DeviceDetailPage)app.CurrentPage;
            Assert.Equal(new[] { "00000000", "400CCCCD", "40533333", "408CCCCD", "10C00159", "B99D4952", "3CA3D70A" }, new[] { vm.K1, vm.K2, vm.K3, vm.K4, vm.K5, vm.K6, vm.K7 });
            Assert.Equal("12A000345", vm.DOCapSerialNo);

            // A new cap: K2 = 2.5 and serial 12A000400 (K5 10C00190). Until KC matches, Save is off and a tap does nothing.
            vm.K2 = "40200000";
            vm.K5 = "10C00190";
            vm.KC = "E2";
            Assert.False(SaveButton(page).IsEnabled);
            ((IButtonController)SaveButton(page)).SendClicked();
            app.RunFor(0.5);
            Assert.Same(page, app.CurrentPage);
            Assert.Equal("12A000345", System.Text.Encoding.ASCII.GetString(app.Sonde.Register(odo, 0, 8, 253)));
            vm.KC = "30";
            Assert.True(SaveButton(page).IsEnabled);
            Save(app);

            vm = Open(app, odo.Serial);
            Assert.Equal(("40200000", "10C00190", "12A000400"), (vm.K2, vm.K5, vm.DOCapSerialNo));
        }

        [Fact]
        public void DepthMountingLatitudeOffsetAndAltitudeAreSavedAndReadBack()
        {
            var app = AppDriver.StartConnected();
            var depth = app.Sonde.Modules[6];
            var vm = Open(app, depth.Serial);
            Assert.Equal((0, 45.5f, 0f, 150f), (vm.MountingOption, vm.DepthLatitude, vm.DepthOffset, vm.DepthAltitude));

            // The user taps the "Fixed" row and types the three values.
            var page = (DeviceDetailPage)app.CurrentPage;
            app.Invoke(page, "Row_OnTapped", page.FindByName<ListView>("mountingTypesList"), new ItemTappedEventArgs(null, vm.MountingTypes[1], 1));
            vm.DepthLatitude = 52.25f;
            vm.DepthOffset = 0.5f;
            vm.DepthAltitude = 310f;
            Save(app);

            vm = Open(app, depth.Serial);
            Assert.Equal((1, 52.25f, 0.5f, 310f), (vm.MountingOption, vm.DepthLatitude, vm.DepthOffset, vm.DepthAltitude));
            Assert.True(vm.MountingTypes[1].IsSelected);
        }

        [Fact]
        public void HandheldAdapterGpsAutoShutOffIdAndTimeAreSavedAndReadBack()
        {
            var app = AppDriver.StartConnected(withAdapter: true);
            var adapter = app.Sonde.Modules.Last();
            var vm = Open(app, adapter.Serial);
            var page = (DeviceDetailPage)app.CurrentPage;
            Assert.Equal(("GO-1", true, true, "30"), (vm.InstrumentID, vm.IsGPSEnabled, vm.IsAutoShutOffEnabled, vm.ShutOffTime));

            // A negative shut-off time turns Save off; 0 becomes 15 minutes.
            vm.ShutOffTime = "-5";
            Assert.False(SaveButton(page).IsEnabled);
            vm.ShutOffTime = "0";
            Assert.Equal("15", vm.ShutOffTime);
            vm.InstrumentID = "GO-7";
            vm.IsGPSEnabled = false;
            vm.ExoDate = "05-06-2025";
            vm.ExoTime = "07:08:09 AM";
            Save(app);

            vm = Open(app, adapter.Serial);
            Assert.Equal(("GO-7", false, true, "15", "05-06-2025", "07:08:09 AM"), (vm.InstrumentID, vm.IsGPSEnabled, vm.IsAutoShutOffEnabled, vm.ShutOffTime, vm.ExoDate, vm.ExoTime));
            Assert.Equal("GO-7", ApplicationState.Instance.RootDeviceInstrumentId());
        }

        /// <summary>Menu "Device Setting": the list page, once it has listed the network.</summary>
        private static DeviceSettingListViewModel OpenList(AppDriver app)
        {
            if (!(app.CurrentPage is DeviceSettingListPage))
            {
                app.TapMenu("Device Setting");
            }
            DeviceSettingListViewModel List() => app.CurrentPage?.BindingContext as DeviceSettingListViewModel;
            Assert.True(app.RunUntil(() => List()?.DeviceCollections != null), string.Join("\n", app.Printed));
            return List();
        }

        /// <summary>The user taps the device with this serial in the list; its settings page, once shown.</summary>
        private static DeviceDetailViewModel Open(AppDriver app, string serial)
        {
            var list = OpenList(app);
            var device = list.DeviceCollections.Single(d => d.SerialNumber == serial);
            app.Invoke(app.CurrentPage, "DeviceList_ItemTapped", null, new ItemTappedEventArgs(null, device, 0));
            Assert.True(app.RunUntil(() => app.CurrentPage is DeviceDetailPage), string.Join("\n", app.Printed));
            return (DeviceDetailViewModel)app.CurrentPage.BindingContext;
        }

        /// <summary>The user taps Save; the list page comes back with the alert "Device setting saved.".</summary>
        private static void Save(AppDriver app)
        {
            int alerts = app.Printed.Count(line => line.Contains("Device setting saved."));
            ((IButtonController)SaveButton((DeviceDetailPage)app.CurrentPage)).SendClicked();
            Assert.True(app.RunUntil(() => app.CurrentPage is DeviceSettingListPage && app.Printed.Count(line => line.Contains("Device setting saved.")) > alerts),
                string.Join("\n", app.Printed));
        }

        private static Button SaveButton(DeviceDetailPage page)
        {
            return AppDriver.FindAll<Button>(page).Single(button => button.Text == "Save");
        }
    }
}
