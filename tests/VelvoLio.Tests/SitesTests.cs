using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models.DatabaseModels;
using VelvoLio.Shared.Pages;
using VelvoLio.Shared.Pages.Login;
using VelvoLio.Shared.Pages.Site_Management;
using VelvoLio.Shared.ViewModels.DataManagement;
using VelvoLio.Shared.ViewModels.Login;
using VelvoLio.Shared.ViewModels.SiteManagement;
using VelvoLio.Shared.Views;
using Xamarin.Forms;
using Xunit;

namespace VelvoLio.Tests
{
    /// <summary>Sites — create, list, search, details, edit, delete, transfer.</summary>
    public class SitesTests
    {
        [Fact]
        public void CreateSiteSavesItsFieldsTheGpsLocationAndACameraPhoto()
        {
            var app = AppDriver.StartLater();
            var photo = Path.Combine(app.Folder, "photo.jpg");
            File.WriteAllBytes(photo, new byte[] { 1, 2, 3 });
            Environment.SetEnvironmentVariable("VELVOLIO_PHOTO", photo);
            app.ActionSheetAnswer = (title, cancel, destruction, buttons) => "Camera";
            app.TapMenu("Site Management", "Create Site");
            Assert.True(app.RunUntil(() => app.CurrentPage is CreateSitePage));
            var vm = (CreateSiteViewModel)app.CurrentPage.BindingContext;
            // The location is off when the page opens: the app says so and, accepted, opens the location settings;
            // the user turns it on before saving.
            var alert = "alert: Location | Location is turned off. Turn on location to add the site's latitude and longitude. -> Accept";
            Assert.True(app.RunUntil(() => app.Printed.SkipWhile(line => line != alert).Contains("start activity: android.settings.LOCATION_SOURCE_SETTINGS")), string.Join("\n", app.Printed));
            Environment.SetEnvironmentVariable("VELVOLIO_LOCATION", "47.5,8.25");
            vm.SiteName = "River One";
            vm.SiteDescription = "by the bridge";
            vm.CustomField1 = "f1";
            vm.CustomField2 = "f2";
            vm.CustomField3 = "f3";
            vm.CustomField4 = "f4";
            vm.CustomField5 = "f5";
            app.OnMainThread(() => vm.UploadPictureCommand.Execute(null));
            Assert.True(app.RunUntil(() => vm.SelectedImageSource != null));
            app.OnMainThread(() => vm.SaveSiteCommand.Execute(null));

            Assert.True(app.RunUntil(() => app.Printed.Contains("alert: Alert | River One site added successfully. -> OK")), string.Join("\n", app.Printed));
            Assert.IsType<SiteManagementLandingPage>(app.CurrentPage);
            var site = Assert.Single(DBController.Instance.GetSites());
            Assert.Equal("River One|by the bridge|47.5;8.25|f1 f2 f3 f4 f5",
                $"{site.SiteName}|{site.SiteDescription}|{site.SiteLocation}|{site.CustomField1} {site.CustomField2} {site.CustomField3} {site.CustomField4} {site.CustomField5}");
            Assert.StartsWith(app.AppData, site.SiteImage);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(site.SiteImage));
        }

        [Fact]
        public void ANameAlreadyUsedIsRefusedWithItsMessage()
        {
            var app = AppDriver.StartLater();
            CreateSite(app, "River One", "by the bridge");
            app.TapMenu("Dashboard");
            Assert.True(app.RunUntil(() => app.CurrentPage is OfflinePage));
            var offline = app.CurrentPage;
            var item = ((OfflinePageViewModel)offline.BindingContext).OfflineItems.Single(i => i.Title == "Create New Site");
            app.Invoke(offline, "OfflineItemSelected", null, new SelectedItemChangedEventArgs(item, 0));
            Assert.True(app.RunUntil(() => app.CurrentPage is CreateSitePage));
            var vm = (CreateSiteViewModel)app.CurrentPage.BindingContext;

            vm.SiteName = "river one";
            app.OnMainThread(() => vm.SaveSiteCommand.Execute(null));

            Assert.True(app.RunUntil(() => app.Printed.Contains("alert: Alert |  site already exist. -> OK")), string.Join("\n", app.Printed));
            Assert.IsType<CreateSitePage>(app.CurrentPage);
            Assert.Single(DBController.Instance.GetSites());
        }

        [Fact]
        public void TheListShowsEachSitesDistanceFromHereAndDeletesTheSelectedOnes()
        {
            var app = AppDriver.StartLater();
            Environment.SetEnvironmentVariable("VELVOLIO_LOCATION", "47.5,8.25");
            CreateSite(app, "River One", "by the bridge");
            CreateSite(app, "Lake Two", "north shore");
            Environment.SetEnvironmentVariable("VELVOLIO_LOCATION", "47.6,8.25");
            app.TapMenu("Site Management", "Manage Site");
            Assert.True(app.RunUntil(() => app.CurrentPage is SiteManagementLandingPage));
            var page = app.CurrentPage;
            var vm = (SitesLandingPageViewModel)page.BindingContext;
            var selected = () => AppDriver.FindAll<Label>(AppDriver.Find<SelectedTopBar>(page)).Select(label => label.Text);

            Assert.Equal(new[] { "Distance: 6.91 miles ", "Distance: 6.91 miles " }, Cells(page).Select(cell => AppDriver.FindAll<Label>(cell).ElementAt(1).Text));

            // Long press River One (selection mode with it selected), Select all, tap Lake Two (not selected), delete.
            app.Press(page, 0, longPress: true);
            Assert.Equal((true, true, 1), (vm.IsSelectionVisible, vm.ListSites[0].IsSelected, vm.SelectedCount));
            app.OnMainThread(() => vm.SelectAllCommand.Execute(null));
            Assert.True(app.RunUntil(() => selected().Contains("2 Selected")));
            app.Press(page, 1);
            Assert.Equal((false, 1), (vm.ListSites[1].IsSelected, vm.SelectedCount));
            app.Invoke(page, "DeleteSiteEvent", null, EventArgs.Empty);

            Assert.True(app.RunUntil(() => vm.ListSites.Count == 1), string.Join("\n", app.Printed));
            Assert.Equal("Lake Two", Assert.Single(DBController.Instance.GetSites()).SiteName);
            Assert.False(vm.IsSelectionVisible);
        }

        [Fact]
        public void SearchByNameAndDescriptionListsTheMatchesWithTheFilteredByText()
        {
            var app = AppDriver.StartLater();
            CreateSite(app, "River One", "by the bridge");
            CreateSite(app, "Lake Two", "north shore");
            CreateSite(app, "Lake Three", "south bridge");
            var landing = app.CurrentPage;
            app.Invoke(landing, "SearchSiteTapped", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => app.CurrentPage is SearchSitesPage));
            var search = app.CurrentPage;
            var vm = (SearchSitesViewModel)search.BindingContext;

            app.Invoke(search, "Apply_Clicked", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => app.Printed.Contains("alert: Alert | Please select any filter options -> OK")));
            Assert.Same(search, app.CurrentPage);

            vm.SiteName = "lake";
            vm.SiteDescription = "bridge";
            app.Invoke(search, "Apply_Clicked", null, EventArgs.Empty);

            Assert.True(app.RunUntil(() => app.CurrentPage is SiteManagementLandingPage && app.CurrentPage != landing));
            var results = (SitesLandingPageViewModel)app.CurrentPage.BindingContext;
            Assert.Equal(new[] { "Lake Three" }, results.ListSites.Select(site => site.SiteName));
            Assert.Equal("Results 1 sites", results.Title + " " + results.SiteSubTitle);
            Assert.Equal("Site name \"lake\"and/ or Site Description \"bridge\"", string.Concat(results.FormattedSearchMessage.Spans.Select(span => span.Text)));
        }

        [Fact]
        public void DetailsEditWithThePictureRemovedThenDelete()
        {
            var app = AppDriver.StartLater();
            Environment.SetEnvironmentVariable("VELVOLIO_LOCATION", "47.5,8.25");
            var photo = Path.Combine(app.Folder, "photo.jpg");
            File.WriteAllBytes(photo, new byte[] { 1, 2, 3 });
            Environment.SetEnvironmentVariable("VELVOLIO_PHOTO", photo);
            app.ActionSheetAnswer = (title, cancel, destruction, buttons) => "Gallery";
            CreateSite(app, "River One", "by the bridge", vm =>
            {
                app.OnMainThread(() => vm.UploadPictureCommand.Execute(null));
                Assert.True(app.RunUntil(() => vm.SelectedImageSource == photo));
            });
            var landing = app.CurrentPage;
            app.Press(landing, 0);
            Assert.True(app.RunUntil(() => app.CurrentPage is SiteDetailsPage));
            var details = app.CurrentPage;
            var shown = (CreateSiteViewModel)details.BindingContext;
            Assert.Equal($"River One|47.5|8.25|{photo}", $"{details.Title}|{shown.SiteLatitude}|{shown.SiteLongitude}|{shown.SelectedImageSource}");

            app.Invoke(details, "EditSite_Clicked", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => app.CurrentPage is CreateSitePage));
            var edit = (CreateSiteViewModel)app.CurrentPage.BindingContext;
            app.ActionSheetAnswer = (title, cancel, destruction, buttons) => "Remove Picture";
            app.OnMainThread(() => edit.UploadPictureCommand.Execute(null));
            Assert.True(app.RunUntil(() => edit.SelectedImageSource == "Site_DefaultPicture"));
            edit.SiteName = "River Two";
            edit.SiteDescription = "under the bridge";
            edit.CustomField2 = "deep";
            app.OnMainThread(() => edit.SaveSiteCommand.Execute(null));
            Assert.True(app.RunUntil(() => app.Printed.Contains("alert: Alert | River Two site updated successfully. -> OK")), string.Join("\n", app.Printed));
            var site = Assert.Single(DBController.Instance.GetSites());
            Assert.Equal("River Two|under the bridge|deep|Site_DefaultPicture|47.5;8.25", $"{site.SiteName}|{site.SiteDescription}|{site.CustomField2}|{site.SiteImage}|{site.SiteLocation}");

            landing = app.CurrentPage;
            app.Press(landing, 0);
            Assert.True(app.RunUntil(() => app.CurrentPage is SiteDetailsPage));
            app.Invoke(app.CurrentPage, "DeleteSite_Clicked", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => app.CurrentPage is SiteManagementLandingPage && app.CurrentPage != landing));
            Assert.Empty(DBController.Instance.GetSites());
            Assert.True(app.RunUntil(() => app.Printed.Contains("alert: ALERT | No sites available -> OK")));
        }

        [Fact]
        public void TransferEmailsTheSelectedSitesAsJson()
        {
            var app = AppDriver.StartLater();
            CreateSite(app, "River One", "by the bridge");
            CreateSite(app, "Lake Two", "north shore");
            CreateSite(app, "Lake Three", "south bridge");
            var page = app.CurrentPage;
            var vm = (SitesLandingPageViewModel)page.BindingContext;
            app.Press(page, vm.ListSites.IndexOf(vm.ListSites.Single(site => site.SiteName == "River One")), longPress: true);
            app.Press(page, vm.ListSites.IndexOf(vm.ListSites.Single(site => site.SiteName == "Lake Three")));
            app.Invoke(page, "TransferSiteEvent", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => app.CurrentPage is TransferPage));
            var transfer = (TransferPageViewModel)app.CurrentPage.BindingContext;
            Assert.Equal("River One.sit" + Environment.NewLine + "Lake Three.sit", transfer.AttachedFileNames);

            transfer.Email = "field@example.org";
            transfer.Subject = "Sites";
            transfer.Message = "Two sites";
            app.OnMainThread(() => transfer.TransferCommand.Execute(null));

            var mail = Path.Combine(app.AppData, "outbox", "message-1.txt");
            Assert.True(app.RunUntil(() => File.Exists(mail)), string.Join("\n", app.Printed));
            var text = File.ReadAllText(mail);
            Assert.StartsWith("To: field@example.org" + Environment.NewLine + "Subject: Sites" + Environment.NewLine + Environment.NewLine + "Two sites", text);
            var sent = JsonConvert.DeserializeObject<List<Site>>(text.Substring(text.IndexOf('[')));
            Assert.Equal(new[] { "River One|by the bridge", "Lake Three|south bridge" }, sent.Select(site => site.SiteName + "|" + site.SiteDescription));
        }

        /// <summary>Side menu › Create Site, fill in name and description, save; ends on the list of sites.</summary>
        private static void CreateSite(AppDriver app, string name, string description, Action<CreateSiteViewModel> more = null)
        {
            app.TapMenu("Site Management", "Create Site");
            Assert.True(app.RunUntil(() => app.CurrentPage is CreateSitePage));
            var vm = (CreateSiteViewModel)app.CurrentPage.BindingContext;
            vm.SiteName = name;
            vm.SiteDescription = description;
            more?.Invoke(vm);
            app.OnMainThread(() => vm.SaveSiteCommand.Execute(null));
            Assert.True(app.RunUntil(() => app.Printed.Contains($"alert: Alert | {name} site added successfully. -> OK")), string.Join("\n", app.Printed));
        }

        /// <summary>The rows of the page's list, made from its item template as the list's renderer makes them.</summary>
        private static List<View> Cells(Page page)
        {
            return AppDriver.FindAll<ListView>(page).Single().TemplatedItems.Select(cell => ((ViewCell)cell).View).ToList();
        }
    }
}
