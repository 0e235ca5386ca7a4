using System;
using System.IO;
using System.Linq;
using SQLite;
using VelvoLio.Shared.Pages;
using VelvoLio.Shared.Pages.App_Setting;
using VelvoLio.Shared.Pages.ContactTALRAREL;
using VelvoLio.Shared.Pages.Login;
using VelvoLio.Shared.Pages.Menu;
using VelvoLio.Shared.Pages.Site_Management;
using VelvoLio.Shared.ViewModels.App_Setting;
using VelvoLio.Shared.ViewModels.Login;
using VelvoLio.Shared.ViewModels.Menu;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace VelvoLio.Tests
{
    /// <summary>Sign up, sign in, login settings, the welcome popup and the offline menu.</summary>
    public class UsersTests
    {
        [Fact]
        public void FirstStartSignUpWritesTheUserAndAsksToConnectToTheLastInstrument()
        {
            var app = AppDriver.Start();
            Assert.True(app.RunUntil(() => app.CurrentPage is SignUpPage));

            SignUp(app, "alice_1");

            Assert.True(app.RunUntil(() => app.CurrentPage is BluetoothConnectionPage), string.Join("\n", app.Printed));
            Assert.Contains("alert: Alert | Successfully signed up -> OK", app.Printed);
            Assert.Contains(app.Printed, line => line.StartsWith("alert: Connect to Last Instrument |"));
            Assert.Equal("alice_1", Preferences.Get("LoggedinUserName", null));
            Assert.True(Preferences.Get("BluetoothAutoConnect", false));
            using (var db = Database(app))
            {
                int id = db.ExecuteScalar<int>("select ID from UserDetail where UserId = ?", "alice_1");
                Assert.Equal("00:00:01", db.ExecuteScalar<string>("select IntervalTime from UserPreference where UserId = ?", id));
            }
        }

        [Fact]
        public void SignUpButtonStaysDisabledForAnIdTheValidatorRefuses()
        {
            var app = AppDriver.Start();
            Assert.True(app.RunUntil(() => app.CurrentPage is SignUpPage));
            var entry = AppDriver.Find<Entry>(app.CurrentPage);
            var button = AppDriver.Find<Button>(app.CurrentPage, b => b.Text == "Sign up");

            entry.Text = "al ice!";
            Assert.False(button.IsEnabled);
            entry.Text = "al-ice_2";
            Assert.True(button.IsEnabled);
            entry.Text = "";
            Assert.False(button.IsEnabled);
        }

        [Fact]
        public void WelcomePopupShowsTheNameAndItsButtonsOpenAppSettingsOrTheOfflineMenu()
        {
            foreach (var (button, target) in new[] { ("Set preference now", typeof(GeneralSettingPage)), ("Skip now", typeof(OfflinePage)) })
            {
                var app = AppDriver.Start();
                Assert.True(app.RunUntil(() => app.CurrentPage is SignUpPage));
                app.AlertAnswer = (title, message, accept, cancel) => title != "Connect to Last Instrument";
                SignUp(app, "bob");
                Assert.True(app.RunUntil(() => app.CurrentPage is WelcomeUserPopupPage), string.Join("\n", app.Printed));
                var popup = app.CurrentPage;
                Assert.Equal("bob", AppDriver.Find<Label>(popup, label => label.Text != "Welcome").Text);
                Assert.False(Preferences.Get("BluetoothAutoConnect", true));

                ((IButtonController)AppDriver.Find<Button>(popup, b => b.Text == button)).SendClicked();

                Assert.True(app.RunUntil(() => target.IsInstanceOfType(app.CurrentPage)), button + "\n" + string.Join("\n", app.Printed));
                Assert.Contains("popup closed: WelcomeUserPopupPage", app.Printed);
                Assert.IsType<BralevoMasterDetailPage>(Application.Current.MainPage);
            }
        }

        [Fact]
        public void WithLoginRequiredALaterStartSignsInAKnownUserAndKeepsAnUnknownOneOut()
        {
            var app = StartWithLoginRequired("carol");
            var page = app.CurrentPage;
            AppDriver.Find<Entry>(page).Text = "nobody";
            app.Invoke(page, "SignIn_Clicked", AppDriver.Find<Button>(page, b => b.Text == "Sign in"), EventArgs.Empty);
            Assert.True(app.RunUntil(() => app.Printed.Contains("alert: Alert | User does not exist -> OK")), string.Join("\n", app.Printed));
            Assert.Same(page, app.CurrentPage);

            app.Invoke(page, "SigInDropDown_Tapped", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => AppDriver.Find<Entry>(page).Text == "carol"), string.Join("\n", app.Printed));
            Assert.Contains("action sheet: Select user [carol] -> carol", app.Printed);
            app.Invoke(page, "SignIn_Clicked", AppDriver.Find<Button>(page, b => b.Text == "Sign in"), EventArgs.Empty);

            Assert.True(app.RunUntil(() => app.CurrentPage is BluetoothConnectionPage), string.Join("\n", app.Printed));
            Assert.IsType<BralevoMasterDetailPage>(Application.Current.MainPage);
            Assert.Equal("carol", Preferences.Get("LoggedinUserName", null));
        }

        [Fact]
        public void SignUpFromSignInRefusesATakenIdAndAfterwardsOpensTheOfflineMenu()
        {
            var app = StartWithLoginRequired("carol");

            app.Invoke(app.CurrentPage, "SignUp_Tapped", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => app.CurrentPage is SignUpPage));
            SignUp(app, "Carol");
            Assert.True(app.RunUntil(() => app.Printed.Contains("alert: Alert | User already exist -> OK")), string.Join("\n", app.Printed));
            Assert.IsType<SignUpPage>(app.CurrentPage);
            SignUp(app, "dave");

            Assert.True(app.RunUntil(() => app.CurrentPage is OfflinePage), string.Join("\n", app.Printed));
            Assert.Equal("dave", Preferences.Get("LoggedinUserName", null));
            Assert.DoesNotContain(app.Printed, line => line.StartsWith("alert: Connect to Last Instrument"));
        }

        [Fact]
        public void LoginSettingsDecideWhatTheNextStartShowsAndWhoCanSignIn()
        {
            var first = AppDriver.Start();
            Assert.True(first.RunUntil(() => first.CurrentPage is SignUpPage));
            SignUp(first, "carol");
            Assert.True(first.RunUntil(() => first.CurrentPage is BluetoothConnectionPage));
            first.TapMenu("App Setting");
            Assert.True(first.RunUntil(() => first.CurrentPage is GeneralSettingPage));
            var tabs = (TabbedPage)((NavigationPage)((MasterDetailPage)Application.Current.MainPage).Detail).CurrentPage;
            var login = tabs.Children.OfType<LoginSettingPage>().Single();
            tabs.CurrentPage = login;
            var vm = (LoginSettingPageViewModel)login.BindingContext;
            Assert.Equal(new[] { "carol" }, vm.Users.Select(u => u.UserId));

            AppDriver.Find<Switch>(login).IsToggled = true;
            ((IButtonController)AppDriver.Find<Button>(login, b => b.Text == "Add User")).SendClicked();
            var add = AppDriver.Find<Button>(login, b => b.Text == "Add");
            AppDriver.Find<Entry>(login).Text = "CAROL";
            first.Invoke(login, "AddUser_Clicked", add, EventArgs.Empty);
            Assert.True(first.RunUntil(() => first.Printed.Contains("alert: Alert | User already exist -> OK")), string.Join("\n", first.Printed));
            AppDriver.Find<Entry>(login).Text = "erin";
            Assert.True(add.IsEnabled);
            first.Invoke(login, "AddUser_Clicked", add, EventArgs.Empty);
            Assert.True(first.RunUntil(() => first.Printed.Contains("alert: Alert | Successfully added user -> OK")), string.Join("\n", first.Printed));
            Assert.Equal(new[] { "carol", "erin" }, vm.Users.Select(u => u.UserId));

            var next = AppDriver.Start(keepFolders: true);
            Assert.True(next.RunUntil(() => next.CurrentPage is SignInPage), string.Join("\n", next.Printed));
            AppDriver.Find<Entry>(next.CurrentPage).Text = "erin";
            next.Invoke(next.CurrentPage, "SignIn_Clicked", null, EventArgs.Empty);
            Assert.True(next.RunUntil(() => next.CurrentPage is BluetoothConnectionPage), string.Join("\n", next.Printed));
        }

        [Fact]
        public void OfflineMenuItemsAndScanOpenTheirPages()
        {
            var app = AppDriver.StartLater();
            var expected = new[] { typeof(SiteManagementLandingPage), typeof(RecordedDataPage), typeof(CreateSitePage), typeof(AppSettingTabbedPage), typeof(ContactTALRARELPage) };

            for (int i = 0; i <= expected.Length; i++)
            {
                app.TapMenu("Dashboard");
                Assert.True(app.RunUntil(() => app.CurrentPage is OfflinePage), string.Join("\n", app.Printed));
                var page = app.CurrentPage;
                var items = ((OfflinePageViewModel)page.BindingContext).OfflineItems;
                if (i < expected.Length)
                {
                    app.Invoke(page, "OfflineItemSelected", AppDriver.Find<ListView>(page), new SelectedItemChangedEventArgs(items[i], i));
                }
                else
                {
                    app.Invoke(page, "btnScanClicked", AppDriver.Find<Button>(page), EventArgs.Empty);
                }
                var target = i < expected.Length ? expected[i] : typeof(BluetoothConnectionPage);
                Assert.True(app.RunUntil(() => target.IsInstanceOfType(((NavigationPage)((MasterDetailPage)Application.Current.MainPage).Detail).RootPage)),
                    target.Name + "\n" + string.Join("\n", app.Printed));
            }
        }

        [Fact]
        public void SideMenuShowsTheSignedInUserOrDefaultUser()
        {
            var first = AppDriver.Start();
            Assert.True(first.RunUntil(() => first.CurrentPage is SignUpPage));
            SignUp(first, "frank");
            Assert.True(first.RunUntil(() => first.CurrentPage is BluetoothConnectionPage));
            Assert.Equal("frank", MenuUserName());

            var later = AppDriver.Start(keepFolders: true);
            Assert.True(later.RunUntil(() => later.CurrentPage is BluetoothConnectionPage));
            Assert.Equal("Default User", MenuUserName());

            Preferences.Set("RequireUserLogin", true);
            var signedIn = AppDriver.Start(keepFolders: true);
            Assert.True(signedIn.RunUntil(() => signedIn.CurrentPage is SignInPage));
            AppDriver.Find<Entry>(signedIn.CurrentPage).Text = "frank";
            signedIn.Invoke(signedIn.CurrentPage, "SignIn_Clicked", null, EventArgs.Empty);
            Assert.True(signedIn.RunUntil(() => signedIn.CurrentPage is BluetoothConnectionPage));
            Assert.Equal("frank", MenuUserName());
        }

        private static string MenuUserName()
        {
            return ((MasterPageViewModel)((MasterDetailPage)Application.Current.MainPage).Master.BindingContext).UserName;
        }

        /// <summary>A first start signs the user up, then login is required and the app starts again (SignInPage).</summary>
        private static AppDriver StartWithLoginRequired(string userId)
        {
            var first = AppDriver.Start();
            Assert.True(first.RunUntil(() => first.CurrentPage is SignUpPage));
            SignUp(first, userId);
            Assert.True(first.RunUntil(() => first.CurrentPage is BluetoothConnectionPage));
            Preferences.Set("RequireUserLogin", true);
            var app = AppDriver.Start(keepFolders: true);
            Assert.True(app.RunUntil(() => app.CurrentPage is SignInPage), string.Join("\n", app.Printed));
            return app;
        }

        private static void SignUp(AppDriver app, string userId)
        {
            var page = app.CurrentPage;
            AppDriver.Find<Entry>(page).Text = userId;
            var button = AppDriver.Find<Button>(page, b => b.Text == "Sign up");
            Assert.True(button.IsEnabled);
            app.Invoke(page, "SignUp_Clicked", button, EventArgs.Empty);
        }

        private static SQLiteConnection Database(AppDriver app)
        {
            return new SQLiteConnection(Path.Combine(app.AppData, "Documents", "BralevoMobileAppDataBase.sqlite"));
        }
    }
}
