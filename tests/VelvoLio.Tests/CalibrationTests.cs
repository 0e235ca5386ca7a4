using System;
using System.IO;
using System.Linq;
using StandInSonde;
using VelvoLio.Common;
using VelvoLio.Controller;
using VelvoLio.Models.Domain.Common;
using VelvoLio.Shared;
using VelvoLio.Shared.Pages.Calibration;
using VelvoLio.Shared.ViewModels.Calibration;
using VelvoLio.Shared.ViewModels.Dashboard;
using VelvoLio.Shared.ViewModels.Misc;
using Xamarin.Forms;
using Xunit;

namespace VelvoLio.Tests
{
    /// <summary>Calibration — reach it, calibrate turbidity, DO and fDOM, records, factory reset, notes.</summary>
    public class CalibrationTests
    {
        private const string Factory = "<Factory Calibrated>";

        [Fact]
        public void TheCalibrationMenuOpensTheSensorListTheRecordsAndTheReminder()
        {
            var app = Connected();

            app.TapMenu("Calibration", "Calibrate Sensor");
            var sensors = (CalibrationMainPageViewModel)app.CurrentPage.BindingContext;
            Assert.True(app.RunUntil(() => sensors.InstrumentAndSensors.Count == 8 && !sensors.IsProgressVisible, 15));
            var turbidity = sensors.InstrumentAndSensors.Single(sensor => sensor.HardwareType == HardwareType.Turbidity);
            Assert.Equal(("19D054323", "Port: 3"), (turbidity.SerialNumber, turbidity.DisplayPort));

            app.TapMenu("Calibration", "Calibrate Records");
            Assert.IsType<CalibrationRecordView>(app.CurrentPage);

            app.TapMenu("Calibration", "Sensor Reminder");
            var reminder = (CalibrateLandingPageViewModel)app.CurrentPage.BindingContext;
            Assert.True(app.RunUntil(() => reminder.DeviceDetails != null, 15));
            Assert.Contains(reminder.DeviceDetails, device => device.HardwareType == HardwareType.Turbidity && device.SerialNumber == "19D054323");
            Assert.Contains(reminder.DeviceDetails, device => device.HardwareType == HardwareType.Optical_DO);
            Assert.All(reminder.DeviceDetails, device => Assert.NotEmpty(device.CalibratableParameters));
        }

        [Fact]
        public void TheTurbidityWizardAppliesThreePointsCompletesAndWritesItsRecord()
        {
            var app = Connected();
            var turbidity = app.Sonde.Modules[3];
            var sensor = (CalibrationViewModel)OpenSensorPage(app, HardwareType.Turbidity).BindingContext;
            Assert.True(app.RunUntil(() => sensor.LastCalibration == Factory));

            app.Invoke(app.CurrentPage, "Calibrate_Clicked", null, EventArgs.Empty);
            var wizard = (TurbidityCalibrationViewModel)app.CurrentPage.BindingContext;
            Assert.True(app.RunUntil(() => wizard.DataStability1 == "Stable" && wizard.Temperature1 != null, 15));
            Assert.Equal((3, 3), (wizard.SupportedCalibPoints, wizard.StandardValuesRange.Count));
            foreach (var standard in new[] { "0.00", "124.00", "1010.00" })
            {
                if (standard != "0.00")
                {
                    wizard.AddAnotheCalPointCommand.Execute(null);
                }
                wizard.ApplyCommand.Execute(null);
                Assert.True(app.RunUntil(() => wizard.IsAddCalibPoint || wizard.IsCompleteCalibPoint, 15));
            }
            Assert.Equal(new[] { "0.00", "124.00", "1,010.00" }, new[] { wizard.PostCalibrationValue1, wizard.PostCalibrationValue2, wizard.PostCalibrationValue3 });

            wizard.CompleteCalibraionCommand.Execute(null);
            Assert.True(app.RunUntil(() => wizard.IsViewReocrd && app.Printed.Any(line => line.Contains("Calibration Complete with QC Score 'Green'")), 15));
            Assert.InRange(app.Sonde.CalibrationTime(turbidity, 21), DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
            Assert.Equal(new byte[] { 0 }, app.Sonde.Register(turbidity, 0, 21, 42));
            var records = Path.Combine(app.Storage, "Calibration");
            Assert.True(app.RunUntil(() => Directory.Exists(records) && Directory.GetFiles(records).Length == 1));
            var record = File.ReadAllText(Directory.GetFiles(records).Single());
            Assert.Contains("Turbidity(FNU)", record);
            Assert.Contains("Instrument Serial Number ......... 19A54320", record);
            Assert.Contains("Standard Value ................... 1010.00", record);
            app.Invoke(app.CurrentPage, "Report_Clicked", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => app.CurrentPage is CalibrationRecordView));
            Assert.Equal(record, ((Label)app.CurrentPage.FindByName("record")).Text);
        }

        [Fact]
        public void TheDoWizardCalibratesSaturationWithBarometerAndMilligramsPerLitreWithSalinity()
        {
            var app = Connected();
            Module odo = app.Sonde.Modules[2], temperature = app.Sonde.Modules[1];
            OpenSensorPage(app, HardwareType.Optical_DO);

            // % saturation: one air-saturation point (100 %) is enough to complete.
            app.Invoke(app.CurrentPage, "CalibrateSat_Clicked", null, EventArgs.Empty);
            var wizard = (DoCalibrationViewModel)app.CurrentPage.BindingContext;
            Assert.True(app.RunUntil(() => wizard.DataStability1 == "Stable" && wizard.CommonParam1 != null && wizard.Temperature1 != null && !wizard.IsProgressVisible, 15));
            Assert.Equal("AirSat", wizard.SelectedCalibPointType1);
            Assert.InRange(float.Parse(wizard.CommonParam1), 755f, 765f);
            Assert.Equal(new byte[] { 1 }, app.Sonde.Register(odo, 0, 0, 42));
            Assert.Equal(new byte[] { 1 }, app.Sonde.Register(temperature, 0, 0, 42));
            wizard.ApplyCommand.Execute(null);
            Assert.True(app.RunUntil(() => wizard.IsAddCalibPoint, 15));
            Assert.Equal(("100.0", false, true), (wizard.PostCalibrationValue1, wizard.CanAdd, wizard.CanComplete));
            wizard.CompleteCommand.Execute(null);
            Assert.True(app.RunUntil(() => wizard.IsViewReocrd, 15));
            Assert.InRange(app.Sonde.CalibrationTime(odo, 9), DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
            Assert.Equal(new byte[] { 0 }, app.Sonde.Register(odo, 0, 0, 42));
            Assert.Equal(new byte[] { 0 }, app.Sonde.Register(temperature, 0, 0, 42));
            wizard.CalcelCommand.Execute(null);
            Assert.True(app.RunUntil(() => app.CurrentPage is DOCalibration));

            // mg/L: the standard is typed; one between the two ranges is refused, then zero and 9.09 mg/L.
            app.Invoke(app.CurrentPage, "CalibrateMgL_Clicked", null, EventArgs.Empty);
            wizard = (DoCalibrationViewModel)app.CurrentPage.BindingContext;
            Assert.True(app.RunUntil(() => wizard.DataStability1 == "Stable" && wizard.CommonParam1 == "0.25" && wizard.Temperature1 != null && !wizard.IsProgressVisible, 15));
            wizard.StandardValue1 = "0.7";
            wizard.ApplyCommand.Execute(null);
            Assert.True(app.RunUntil(() => app.Printed.Contains("alert: Warning | Standard value is outside of acceptable range\nValid range(s) include:\n[0 - 0.5]\n[1 - 20] -> OK")));
            Assert.True(wizard.IsApplyCalibPoint);
            wizard.StandardValue1 = "0";
            wizard.ApplyCommand.Execute(null);
            Assert.True(app.RunUntil(() => wizard.IsAddCalibPoint, 15));
            wizard.AddCommand.Execute(null);
            Assert.True(app.RunUntil(() => wizard.DataStability2 == "Stable" && wizard.CommonParam2 != null && wizard.Temperature2 != null, 15));
            Assert.Equal("9.09", wizard.StandardValue2);
            wizard.ApplyCommand.Execute(null);
            Assert.True(app.RunUntil(() => wizard.IsCompleteCalibPoint, 15));
            Assert.Equal(("0.00", "9.09"), (wizard.PostCalibrationValue1, wizard.PostCalibrationValue2));
            wizard.CompleteCommand.Execute(null);
            Assert.True(app.RunUntil(() => wizard.IsViewReocrd, 15));
            Assert.InRange(app.Sonde.CalibrationTime(odo, 10), DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
        }

        [Fact]
        public void TheFdomWizardAppliesTwoPointsInTwoBucketsAndCompletes()
        {
            var app = Connected();
            var fdom = app.Sonde.Modules[4];
            var sensor = (FdomCalibrationVM)OpenSensorPage(app, HardwareType.fDOM).BindingContext;
            Assert.True(app.RunUntil(() => sensor.LastCalibration == Factory && sensor.LastCalibrationQSU == Factory));

            app.Invoke(app.CurrentPage, "RfuCalibrate_Clicked", null, EventArgs.Empty);
            var wizard = (FdomCalibrationViewModel)app.CurrentPage.BindingContext;
            Assert.True(app.RunUntil(() => wizard.DataStability1 == "Stable" && wizard.Temperature1 != null && !wizard.IsProgressVisible, 15));
            Assert.Equal((2, 2), (wizard.SupportedCalibPoints, wizard.StandardValuesRange.Count));
            Assert.Equal(new byte[] { 1 }, app.Sonde.Register(fdom, 0, 0, 42));
            wizard.ApplyCommand.Execute(null);
            Assert.True(app.RunUntil(() => wizard.IsAddCalibPoint, 15));
            wizard.AddAnotheCalPointCommand.Execute(null);
            Assert.True(app.RunUntil(() => wizard.DataStability2 == "Stable" && wizard.Temperature2 != null, 15));
            Assert.Equal("100.00", wizard.StandardValue2);
            // A second standard in the bucket of the first is refused.
            wizard.StandardValue2 = "0.5";
            wizard.ApplyCommand.Execute(null);
            Assert.True(app.RunUntil(() => app.Printed.Contains("alert: Warning | The standard value is not unique -> OK")));
            wizard.StandardValue2 = "100.00";
            wizard.ApplyCommand.Execute(null);
            Assert.True(app.RunUntil(() => wizard.IsCompleteCalibPoint, 15));
            Assert.Equal(("0.00", "100.00"), (wizard.PostCalibrationValue1, wizard.PostCalibrationValue2));

            wizard.CompleteCalibraionCommand.Execute(null);
            Assert.True(app.RunUntil(() => wizard.IsViewReocrd && app.Printed.Any(line => line.Contains("Calibration Complete with QC Score 'Green'")), 15));
            Assert.InRange(app.Sonde.CalibrationTime(fdom, 46), DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
            Assert.Equal(new DateTime(1970, 1, 1), app.Sonde.CalibrationTime(fdom, 55));
            Assert.Equal(new byte[] { 0 }, app.Sonde.Register(fdom, 0, 0, 42));
        }

        [Fact]
        public void TheFdomWizardWritesEachPointToTheBucketItsStandardFallsIn()
        {
            var app = Connected();
            var fdom = app.Sonde.Modules[4];
            OpenSensorPage(app, HardwareType.fDOM);
            app.Invoke(app.CurrentPage, "RfuCalibrate_Clicked", null, EventArgs.Empty);
            var wizard = (FdomCalibrationViewModel)app.CurrentPage.BindingContext;
            Assert.True(app.RunUntil(() => wizard.DataStability1 == "Stable" && wizard.Temperature1 != null && !wizard.IsProgressVisible, 15));
            // The first standard falls in the second range, so the second point goes to the first bucket.
            wizard.StandardValue1 = "100.00";
            wizard.ApplyCommand.Execute(null);
            Assert.True(app.RunUntil(() => wizard.IsAddCalibPoint, 15));
            Assert.Equal(new byte[] { 1 }, app.Sonde.Register(fdom, 0, 46, 7));
            wizard.AddAnotheCalPointCommand.Execute(null);
            Assert.True(app.RunUntil(() => wizard.DataStability2 == "Stable" && wizard.Temperature2 != null, 15));
            Assert.Equal("0.00", wizard.StandardValue2);
            wizard.ApplyCommand.Execute(null);
            Assert.True(app.RunUntil(() => wizard.IsCompleteCalibPoint, 15));
            Assert.Equal(new byte[] { 0 }, app.Sonde.Register(fdom, 0, 46, 7));
            // Closing the wizard ends its averaging re-send, which would otherwise reach the next test's sonde.
            wizard.CalcelCommand.Execute(null);
            Assert.True(app.RunUntil(() => app.CurrentPage is FdomCalibration));
        }

        [Fact]
        public void CancellingAWizardClosesItAndEnablesAveragingWithoutCalibrating()
        {
            var app = Connected();
            var fdom = app.Sonde.Modules[4];
            OpenSensorPage(app, HardwareType.fDOM);
            app.Invoke(app.CurrentPage, "QsuCalibrate_Clicked_1", null, EventArgs.Empty);
            var wizard = (FdomCalibrationViewModel)app.CurrentPage.BindingContext;
            Assert.True(app.RunUntil(() => wizard.DataStability1 == "Stable" && !wizard.IsProgressVisible, 15));
            Assert.Equal(new byte[] { 1 }, app.Sonde.Register(fdom, 0, 0, 42));

            wizard.CalcelCommand.Execute(null);

            Assert.True(app.RunUntil(() => app.CurrentPage is FdomCalibration));
            Assert.Equal(new byte[] { 0 }, app.Sonde.Register(fdom, 0, 0, 42));
            Assert.Equal(new DateTime(1970, 1, 1), app.Sonde.CalibrationTime(fdom, 55));
        }

        [Fact]
        public void ARunningDeploymentIsOfferedToBeStoppedBeforeCalibrating()
        {
            var app = Connected();
            CommunicationController.Instance.CreateAndSendRequest(248, new[] { 0, 1 }, new System.Collections.Generic.List<byte> { 0, 0, 0, 1 }, null, app.Sonde.Modules[0].Address, 0x30);
            var detail = OpenReminderDetail(app, HardwareType.Turbidity);
            const string offer = "alert: Calibration Unavailable | A deployment is active. It must be stopped before proceeding with calibration. -> ";

            app.AlertAnswer = (title, message, accept, cancel) => false;
            detail.CalibrateCommand.Execute(detail.DeviceDetail.CalibratableParameters[0]);
            Assert.True(app.RunUntil(() => app.Printed.Contains(offer + "Cancel")));
            Assert.IsType<CalibrateParameterDetailPage>(app.CurrentPage);
            Assert.Equal(1, app.Sonde.DeploymentStatus);

            app.AlertAnswer = (title, message, accept, cancel) => true;
            detail.CalibrateCommand.Execute(detail.DeviceDetail.CalibratableParameters[0]);
            Assert.True(app.RunUntil(() => app.CurrentPage is Calibration, 15));
            Assert.Contains(offer + "Stop Deployment", app.Printed);
            Assert.Equal(0, app.Sonde.DeploymentStatus);
        }

        [Fact]
        public void FactoryResetReturnsTurbidityDoAndFdomToTheirFactoryCalibration()
        {
            var app = Connected();
            Module odo = app.Sonde.Modules[2], turbidity = app.Sonde.Modules[3], fdom = app.Sonde.Modules[4];
            SetCalibrationTime(turbidity, 21);
            SetCalibrationTime(odo, 9);
            SetCalibrationTime(fdom, 46);
            SetCalibrationTime(fdom, 55);

            var turbidityPage = (CalibrationViewModel)OpenSensorPage(app, HardwareType.Turbidity).BindingContext;
            Assert.True(app.RunUntil(() => turbidityPage.FactoryResetEnabled));
            app.Invoke(app.CurrentPage, "FactoryReset_Clicked", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => turbidityPage.LastCalibration == Factory && !turbidityPage.FactoryResetEnabled));
            Assert.Equal(new DateTime(1970, 1, 1), app.Sonde.CalibrationTime(turbidity, 21));

            var doPage = (DOCalibrationVM)OpenSensorPage(app, HardwareType.Optical_DO).BindingContext;
            Assert.True(app.RunUntil(() => doPage.FactoryResetEnabled));
            app.Invoke(app.CurrentPage, "FactoryReset_Clicked", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => doPage.LastCalibration == Factory && !doPage.FactoryResetEnabled));
            Assert.Equal(new DateTime(1970, 1, 1), app.Sonde.CalibrationTime(odo, 9));

            var fdomPage = (FdomCalibrationVM)OpenSensorPage(app, HardwareType.fDOM).BindingContext;
            Assert.True(app.RunUntil(() => fdomPage.FactoryResetEnabled && fdomPage.FactoryResetEnabledQSU));
            app.Invoke(app.CurrentPage, "QSUFactoryReset_Clicked", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => fdomPage.LastCalibrationQSU == Factory && !fdomPage.FactoryResetEnabledQSU));
            Assert.Equal(new DateTime(1970, 1, 1), app.Sonde.CalibrationTime(fdom, 55));
            Assert.True(fdomPage.FactoryResetEnabled);
            Assert.NotEqual(new DateTime(1970, 1, 1), app.Sonde.CalibrationTime(fdom, 46));
        }

        [Fact]
        public void AParameterFactoryResetWithNotesWritesTheRecordThatCalibrateRecordsShows()
        {
            var app = Connected();
            var detail = OpenReminderDetail(app, HardwareType.Turbidity);
            var parameter = detail.DeviceDetail.CalibratableParameters[0];
            SetCalibrationTime(app.Sonde.Modules[3], parameter.DeviceMeasurement[1]);

            detail.FactoryResetCommand.Execute(parameter);
            Assert.True(app.RunUntil(() => app.CurrentPage is AddNotePage));
            var notes = (AddNotePageViewModel)app.CurrentPage.BindingContext;
            notes.Notes = "Wiper brush replaced";
            notes.FactoryCalibrateCommand.Execute(null);

            // The alert is queued on the main thread before the page pops, so it can be shown after the pop.
            Assert.True(app.RunUntil(() => app.Printed.Contains("alert: Alert | Factory calibration complete -> OK"), 15));
            Assert.True(app.RunUntil(() => app.CurrentPage is CalibrateParameterDetailPage));
            Assert.Equal(new DateTime(1970, 1, 1), app.Sonde.CalibrationTime(app.Sonde.Modules[3], parameter.DeviceMeasurement[1]));
            Assert.Equal(new DateTime(1970, 1, 1), parameter.LastCalibrationDate);
            app.TapMenu("Calibration", "Calibrate Records");
            var record = ((Label)app.CurrentPage.FindByName("record")).Text;
            Assert.Contains("Calibration Status ............... Factory Calibrated", record);
            Assert.Contains("Sensor Serial Number ............. 19D054323", record);
            Assert.EndsWith("Notes" + Environment.NewLine + "Wiper brush replaced" + Environment.NewLine, record);
        }

        /// <summary>A connected start whose dashboard has loaded the network.</summary>
        private static AppDriver Connected()
        {
            var app = AppDriver.StartConnected();
            var dashboard = (LiveDataViewModel)app.CurrentPage.BindingContext;
            Assert.True(app.RunUntil(() => !dashboard.IsProgressVisible, 15));
            return app;
        }

        /// <summary>Calibrate Sensor, then a tap on the sensor of that kind: its calibration page.</summary>
        private static Page OpenSensorPage(AppDriver app, HardwareType kind)
        {
            app.TapMenu("Calibration", "Calibrate Sensor");
            Assert.True(app.RunUntil(() => app.CurrentPage is CalibrationMainPage));
            var sensors = (CalibrationMainPageViewModel)app.CurrentPage.BindingContext;
            Assert.True(app.RunUntil(() => sensors.InstrumentAndSensors.Any(sensor => sensor.HardwareType == kind) && !sensors.IsProgressVisible, 15));
            var list = app.CurrentPage;
            app.Invoke(list, "lvInstrumentAndSensorsDevices_ItemTapped", null, new ItemTappedEventArgs(null, sensors.InstrumentAndSensors.First(sensor => sensor.HardwareType == kind), 0));
            Assert.True(app.RunUntil(() => app.CurrentPage != list));
            return app.CurrentPage;
        }

        /// <summary>Sensor Reminder, then a tap on the device of that kind: its parameters.</summary>
        private static CalibrateParameterDetailPageViewModel OpenReminderDetail(AppDriver app, HardwareType kind)
        {
            app.TapMenu("Calibration", "Sensor Reminder");
            var reminder = (CalibrateLandingPageViewModel)app.CurrentPage.BindingContext;
            Assert.True(app.RunUntil(() => reminder.DeviceDetails != null, 15));
            app.Invoke(app.CurrentPage, "Parameter_ItemTapped", null, new ItemTappedEventArgs(null, reminder.DeviceDetails.First(device => device.HardwareType == kind), 0));
            Assert.True(app.RunUntil(() => app.CurrentPage is CalibrateParameterDetailPage));
            return (CalibrateParameterDetailPageViewModel)app.CurrentPage.BindingContext;
        }

        /// <summary>The sensor was calibrated a year ago (written over the app's link).</summary>
        private static void SetCalibrationTime(Module module, int measurement)
        {
            int seconds = (int)(DateTime.UtcNow.AddYears(-1) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            CommunicationController.Instance.CreateAndSendRequest(4, new[] { 0, measurement }, seconds.ToBytesBigEndian().ToList(), null, module.Address, 0x30);
        }
    }
}
