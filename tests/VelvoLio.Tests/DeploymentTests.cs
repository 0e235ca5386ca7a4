using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models;
using VelvoLio.Models.DatabaseModels;
using VelvoLio.Shared.Pages;
using VelvoLio.Shared.Pages.Deployment;
using VelvoLio.Shared.ViewModels.DataManagement;
using VelvoLio.Shared.ViewModels.Deployment;
using Xamarin.Forms;
using Xunit;

namespace VelvoLio.Tests
{
    /// <summary>Deployment templates, reached from the side menu.</summary>
    public class DeploymentTests
    {
        [Fact]
        public void ANewTemplateWithTheDatabaseSiteAndUserIsSavedOnceNameAndIntervalAreGiven()
        {
            var app = StartOffline();
            DBController.Instance.SaveSite(new List<Site> { new Site { SiteName = "North Bank" } });
            DBController.Instance.SaveUser(new UserDetail { UserId = "ann" });
            var list = OpenList(app);
            Assert.Single(list.ToolbarItems);

            ((DeploymentTemplateListViewModel)list.BindingContext).CreateTemplateCommand.Execute(null);
            Assert.True(app.RunUntil(() => app.CurrentPage is BasicTemplatePage));
            var page = app.CurrentPage;
            var vm = (BasicTemplateViewModel)page.BindingContext;
            var save = AppDriver.Find<Button>(page, b => b.Text == "Save");
            vm.TemplateName = "Lake";
            Assert.False(save.IsEnabled);
            vm.SelectedMinute = "15";
            Assert.True(save.IsEnabled);
            vm.FileNamePrefix = "LK";
            vm.TemplateDesc = "Summer";
            vm.SiteNameDropdownCommand.Execute(null);
            vm.UserNameDropdownCommand.Execute(null);
            Assert.True(app.RunUntil(() => vm.SiteName == "North Bank" && vm.UserName == "ann"));
            save.SendClicked();

            Assert.True(app.RunUntil(() => app.CurrentPage is DeploymentTemplateList));
            var saved = Assert.Single(((DeploymentTemplateListViewModel)app.CurrentPage.BindingContext).ListDeploymentTemplate);
            var row = Assert.Single(DBController.Instance.GetAllDeploymentTemplateList());
            Assert.Equal(("Lake", "00:15:00.000", "LK", "North Bank", "ann", "Summer", "2"),
                (row.TemplateName, row.LoggingIntervalTime, row.FileNamePrefix, row.SiteName, row.UserName, row.TemplateDesc, row.LoggingMode));
            Assert.Equal(row.ID, saved.ID);
            // Now there is something to search.
            Assert.Contains(app.CurrentPage.ToolbarItems, item => item.Text == "Search");
        }

        [Fact]
        public void ASavedTemplateIsShownAndEditedAndANameTakenByAnotherIsRefused()
        {
            var app = StartOffline();
            Seed(Template("Lake", "North Bank", "LK"), Template("River", "Ford", "RV"));
            var list = OpenList(app);
            var vm = OpenTemplate(app, list, "Lake");
            Assert.True(vm.IsViewModeVisible);
            Assert.Equal(("00", "15", "00", "000"), (vm.SelectedHour, vm.SelectedMinute, vm.SelectedSecond, vm.SelectedMilliSecond));
            // No sonde: it cannot be applied.
            Assert.False(vm.IsSondeAvailable);

            ((Page)app.CurrentPage.Parent).ToolbarItems.Single().Command.Execute(null);
            Assert.False(vm.IsViewModeVisible);
            vm.TemplateName = "river";
            vm.SaveBasicButtonCommand.Execute(null);
            Assert.True(app.RunUntil(() => app.Printed.Contains("alert: Alert | Template name already exists -> OK")));
            vm.TemplateName = "Lake 2";
            vm.SelectedSecond = "30";
            vm.SaveBasicButtonCommand.Execute(null);

            Assert.True(app.RunUntil(() => app.CurrentPage is DeploymentTemplateList));
            var rows = DBController.Instance.GetAllDeploymentTemplateList();
            Assert.Equal(new[] { "Lake 2 00:15:30.000", "River 00:15:00.000" }, rows.Select(t => t.TemplateName + " " + t.LoggingIntervalTime));
            Assert.Contains(((DeploymentTemplateListViewModel)app.CurrentPage.BindingContext).ListDeploymentTemplate, t => t.TemplateName == "Lake 2");
        }

        [Fact]
        public void TheSelectedTemplatesAreDeletedAndSearchGoesWithTheLast()
        {
            var app = StartOffline();
            Seed(Template("Lake", "North Bank", "LK"), Template("River", "Ford", "RV"), Template("Pond", "Ford", "PD"));
            var list = OpenList(app);
            var vm = (DeploymentTemplateListViewModel)list.BindingContext;

            app.Press(list, 1, longPress: true);
            Assert.Equal((true, true), (vm.IsSelectionVisible, vm.ListDeploymentTemplate[1].IsSelected));
            app.Invoke(list, "DeleteTemplateEvent", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => vm.ListDeploymentTemplate.Count == 2));
            Assert.Equal(new[] { "Lake", "Pond" }, DBController.Instance.GetAllDeploymentTemplateList().Select(t => t.TemplateName));

            app.Press(list, 0, longPress: true);
            vm.SelectAllCommand.Execute(null);
            Assert.Equal(2, vm.SelectedCount);
            app.Invoke(list, "DeleteTemplateEvent", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => vm.ListDeploymentTemplate.Count == 0));
            Assert.Empty(DBController.Instance.GetAllDeploymentTemplateList());
            // The page drops Search once the confirmation is answered.
            Assert.True(app.RunUntil(() => list.ToolbarItems.Count == 1));
            Assert.Equal("Create Template", list.ToolbarItems[0].Text);
        }

        [Fact]
        public void SearchListsTheTemplatesMatchingEveryGivenFilterAndRefusesNone()
        {
            var app = StartOffline();
            Seed(Template("Lake", "North Bank", "LK"), Template("River", "Ford", "RV"), Template("Pond", "Ford", "PD"));
            var list = OpenList(app);
            list.ToolbarItems.Single(item => item.Text == "Search").Command.Execute(null);
            Assert.True(app.RunUntil(() => app.CurrentPage is SearchTemplatePage));
            var search = app.CurrentPage;
            var vm = (SearchTemplateViewModel)search.BindingContext;

            app.Invoke(search, "Apply_Clicked", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => app.Printed.Contains("alert: Alert | Please select any filter options -> OK")));
            Assert.Same(search, app.CurrentPage);
            vm.SiteName = "for";
            vm.FilePrefix = "P";
            app.Invoke(search, "Apply_Clicked", null, EventArgs.Empty);

            Assert.True(app.RunUntil(() => app.CurrentPage is DeploymentTemplateList));
            var found = (DeploymentTemplateListViewModel)app.CurrentPage.BindingContext;
            Assert.Equal("Pond", Assert.Single(found.ListDeploymentTemplate).TemplateName);
            Assert.Equal("Site name \"for\"and/ or File prefix \"P\"", string.Concat(found.FormattedSearchMessage.Spans.Select(s => s.Text)));
            // Back from the results skips the filter page.
            Assert.Equal(new[] { typeof(DeploymentTemplateList), typeof(DeploymentTemplateList) }, app.CurrentPage.Navigation.NavigationStack.Select(p => p.GetType()));
        }

        [Fact]
        public void DeploymentStartsAndStopsOnTheSondeAndATemplateIsAppliedAfterStoppingIt()
        {
            var app = AppDriver.StartConnected();
            Seed(Template("Lake", "North Bank", "LK"));
            var list = OpenList(app);
            var vm = (DeploymentTemplateListViewModel)list.BindingContext;
            Assert.True(app.RunUntil(() => vm.IsSondeAndStatusValid));
            Assert.Equal("Start Deployment", vm.StartStopButtonText);

            vm.StartStopDeploymentCommand.Execute(null);
            Assert.True(app.RunUntil(() => vm.StartStopButtonText == "Stop Deployment" && !vm.IsLoading));
            Assert.NotEqual(0, app.Sonde.DeploymentStatus);
            Assert.Equal(Common.SondeDeploymentStatus.Started, Shared.ViewModels.DataModels.ApplicationState.Instance.GetSondeDeploymentStatus());

            var template = OpenTemplate(app, list, "Lake");
            Assert.True(template.IsSondeAvailable);
            template.ApplyToSondeCommand.Execute(null);
            Assert.True(app.RunUntil(() => app.Printed.Contains("alert: Alert | Template applied to the sonde -> OK")));
            var sonde = app.Sonde.Modules[0];
            Func<int, byte[]> register = variable => app.Sonde.Register(sonde, 0, 1, variable);
            Assert.Equal(0, app.Sonde.DeploymentStatus);
            Assert.Equal("Lake", Encoding.BigEndianUnicode.GetString(register(251)));
            Assert.Equal(900f, BitConverter.ToSingle(register(247).Reverse().ToArray(), 0));
            Assert.Equal("LK", Encoding.ASCII.GetString(register(192)));
            Assert.Equal("North Bank", Encoding.BigEndianUnicode.GetString(register(252)));
            Assert.Equal("ann", Encoding.BigEndianUnicode.GetString(register(254)));
            Assert.Equal(new byte[] { 0, 0, 0, 2 }, register(250));
            Assert.Equal(new byte[4], register(194));

            app.CurrentPage.Navigation.PopAsync();
            Assert.True(app.RunUntil(() => app.CurrentPage == list));
            vm.StartStopDeploymentCommand.Execute(null);
            Assert.True(app.RunUntil(() => vm.StartStopButtonText == "Start Deployment" && !vm.IsLoading));
            Assert.Equal(0, app.Sonde.DeploymentStatus);
        }

        [Fact]
        public void TheSelectedTemplatesAreSentByEmail()
        {
            var app = StartOffline();
            Seed(Template("Lake", "North Bank", "LK"), Template("River", "Ford", "RV"));
            var list = OpenList(app);
            var listVm = (DeploymentTemplateListViewModel)list.BindingContext;
            app.Press(list, 1, longPress: true);
            app.Invoke(list, "TransferTemplateEvent", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => app.CurrentPage is TransferPage));
            var vm = (TransferPageViewModel)app.CurrentPage.BindingContext;
            Assert.Equal("River.cxml", vm.AttachedFileNames);

            vm.TransferCommand.Execute(null);
            Assert.True(app.RunUntil(() => app.Printed.Contains("alert: Alert | Please enter an email id -> OK")));
            vm.Email = "team@example.org";
            vm.Subject = "Templates";
            vm.TransferCommand.Execute(null);

            var mail = File.ReadAllText(Assert.Single(Directory.GetFiles(Path.Combine(app.AppData, "outbox"))));
            Assert.StartsWith("To: team@example.org", mail);
            Assert.Contains("\"TemplateName\": \"River\"", mail);
            Assert.DoesNotContain("Lake", mail);
        }

        /// <summary>A later start with no sonde in range: the menu is there, the app is not connected, and its scan
        /// (which finds nothing) has ended, so it does not cut short the scan of the next start.</summary>
        private static AppDriver StartOffline()
        {
            var app = AppDriver.StartLater(sondeInRange: false);
            Assert.True(app.RunUntil(() => Application.Current.MainPage is MasterDetailPage && !Android.Bluetooth.BluetoothAdapter.DefaultAdapter.IsDiscovering));
            return app;
        }

        private static DeploymentTemplateList OpenList(AppDriver app)
        {
            app.TapMenu("Deployment");
            Assert.True(app.RunUntil(() => app.CurrentPage is DeploymentTemplateList), string.Join("\n", app.Printed));
            return (DeploymentTemplateList)app.CurrentPage;
        }

        /// <summary>The user taps the template in the list; its BASIC tab opens in view mode.</summary>
        private static BasicTemplateViewModel OpenTemplate(AppDriver app, DeploymentTemplateList list, string name)
        {
            var templates = ((DeploymentTemplateListViewModel)list.BindingContext).ListDeploymentTemplate;
            app.Press(list, templates.IndexOf(templates.Single(t => t.TemplateName == name)));
            Assert.True(app.RunUntil(() => app.CurrentPage is BasicTemplatePage));
            return (BasicTemplateViewModel)app.CurrentPage.BindingContext;
        }

        /// <summary>Templates as the app saves them.</summary>
        private static CreateDeployTemplateModel Template(string name, string site, string prefix)
        {
            return new CreateDeployTemplateModel { TemplateName = name, SiteName = site, FileNamePrefix = prefix, UserName = "ann", LoggingIntervalTime = "00:15:00.000", LoggingMode = "2", AdditionalAverageTime = string.Empty };
        }

        private static void Seed(params CreateDeployTemplateModel[] templates)
        {
            DBController.Instance.SaveDeploymentTemplate(templates.ToList());
        }
    }
}
