using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Rg.Plugins.Popup.Services;
using StandInSonde;
using VelvoLio.Controller;
using VelvoLio.Controllers.Database;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Droid;
using VelvoLio.Models;
using VelvoLio.Models.Menu;
using VelvoLio.Shared;
using VelvoLio.Shared.Pages.Login;
using VelvoLio.Shared.Pages.Menu;
using VelvoLio.Shared.ViewModels.Login;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace VelvoLio.Tests
{
    /// <summary>
    /// Starts the app the way the launcher does (settings, home folder, sonde in range, MainActivity) and runs its
    /// main loop on the test's thread. One app runs at a time: a start ends the app before it, as Android ends a
    /// process, and each start gets fresh folders unless it keeps those of an earlier start.
    /// </summary>
    public sealed class AppDriver
    {
        private static readonly Func<string, string, string, string, bool> DefaultAlertAnswer = StandInHost.AlertAnswer;
        private static readonly Func<string, string, string, string[], string> DefaultActionSheetAnswer = StandInHost.ActionSheetAnswer;
        private static AppDriver running;

        private readonly List<string> printed = new List<string>();

        private AppDriver(string folder)
        {
            Folder = folder;
        }

        /// <summary>The folder of this start, holding Storage and AppData.</summary>
        public string Folder { get; }

        /// <summary>The device's storage root (VELVOLIO_STORAGE).</summary>
        public string Storage => Path.Combine(Folder, "storage");

        /// <summary>The app's data folder (VELVOLIO_APP_DATA, and HOME: the database is in AppData/Documents).</summary>
        public string AppData => Path.Combine(Folder, "data");

        /// <summary>The stand-in sonde in range, or null.</summary>
        public Sonde Sonde { get; private set; }

        /// <summary>The lines printed since this start (pages, navigation, toasts, alerts, ...).</summary>
        public IReadOnlyList<string> Printed
        {
            get
            {
                lock (printed)
                {
                    return printed.ToArray();
                }
            }
        }

        /// <summary>The user's answer to alerts (title, message, accept, cancel): true taps accept. Default: accept.</summary>
        public Func<string, string, string, string, bool> AlertAnswer
        {
            get => StandInHost.AlertAnswer;
            set => StandInHost.AlertAnswer = value;
        }

        /// <summary>The button tapped in action sheets (title, cancel, destruction, buttons). Default: the first button.</summary>
        public Func<string, string, string, string[], string> ActionSheetAnswer
        {
            get => StandInHost.ActionSheetAnswer;
            set => StandInHost.ActionSheetAnswer = value;
        }

        /// <summary>The page the user sees: the top popup, else the top modal page, else the main page; a
        /// navigation, flyout (master-detail) or tabbed page is looked through to the page it shows.</summary>
        public Page CurrentPage
        {
            get
            {
                var popups = PopupNavigation.Instance.PopupStack;
                if (popups.Count > 0)
                {
                    return popups[popups.Count - 1];
                }
                var main = Application.Current?.MainPage;
                var modals = main?.Navigation.ModalStack;
                return Shown(modals != null && modals.Count > 0 ? modals[modals.Count - 1] : main);
            }
        }

        /// <summary>Starts the app. keepFolders: a later start on the same device, in the folders (storage, data,
        /// database) of the start before; else fresh folders, and those of the start before are deleted. The sonde
        /// is a new one (in its first state) each start, reached through an EXO GO adapter if withAdapter. The other
        /// settings (VELVOLIO_LOCATION, ...) start unset.</summary>
        public static AppDriver Start(bool keepFolders = false, bool sondeInRange = true, bool withAdapter = false)
        {
            var previous = running;
            previous?.End();
            var driver = new AppDriver(keepFolders && previous != null ? previous.Folder : Directory.CreateTempSubdirectory("velvolio-").FullName);
            if (previous != null && !keepFolders)
            {
                try
                {
                    Directory.Delete(previous.Folder, true);
                }
                catch (IOException)
                {
                    // A file the ended app was still writing; the folder stays in the temp folder.
                }
            }
            foreach (var name in new[] { "VELVOLIO_ALERT_ANSWER", "VELVOLIO_ACTION_SHEET", "VELVOLIO_LOCATION", "VELVOLIO_PHOTO", "VELVOLIO_BATTERY", "VELVOLIO_FREE_SPACE" })
            {
                Environment.SetEnvironmentVariable(name, null);
            }
            Environment.SetEnvironmentVariable("VELVOLIO_STORAGE", driver.Storage);
            Environment.SetEnvironmentVariable("VELVOLIO_APP_DATA", driver.AppData);
            Directory.CreateDirectory(Path.Combine(driver.AppData, "Documents"));
            Environment.SetEnvironmentVariable("HOME", driver.AppData);
            StandInHost.AlertAnswer = DefaultAlertAnswer;
            StandInHost.ActionSheetAnswer = DefaultActionSheetAnswer;
            StandInHost.Printed += driver.OnPrinted;
            driver.Sonde = sondeInRange ? Sonde.PutInRange(withAdapter) : null;
            running = driver;
            Android.App.Activity.Launch<MainActivity>();
            return driver;
        }

        /// <summary>Ends the running app, if any, so that nothing it runs reaches the tests after it.</summary>
        public static void EndRunning()
        {
            running?.End(settleSeconds: 3);
            running = null;
        }

        /// <summary>A later start (the first one signed up nobody): the master-detail shell shows the Bluetooth page.</summary>
        public static AppDriver StartLater(bool sondeInRange = true, bool withAdapter = false)
        {
            var first = Start();
            if (!first.RunUntil(() => first.CurrentPage is SignUpPage))
            {
                throw new InvalidOperationException("The first start showed no sign-up page:\n" + string.Join("\n", first.Printed));
            }
            var app = Start(keepFolders: true, sondeInRange: sondeInRange, withAdapter: withAdapter);
            if (!app.RunUntil(() => app.CurrentPage is BluetoothConnectionPage))
            {
                throw new InvalidOperationException("The later start showed no Bluetooth page:\n" + string.Join("\n", app.Printed));
            }
            return app;
        }

        /// <summary>A later start, then the user taps the sonde that the scan lists and the app connects and shows
        /// the live data dashboard.</summary>
        public static AppDriver StartConnected(bool withAdapter = false)
        {
            var app = StartLater(withAdapter: withAdapter);
            var devices = () => ((app.CurrentPage as BluetoothConnectionPage)?.BindingContext as BluetoothConnectionPageViewModel)?.ListDeviceName;
            if (!app.RunUntil(() => devices()?.Count > 0))
            {
                throw new InvalidOperationException("The scan listed no sonde:\n" + string.Join("\n", app.Printed));
            }
            app.Invoke(app.CurrentPage, "lvDevices_ItemTapped", null, new ItemTappedEventArgs(null, devices()[0], 0));
            if (!app.RunUntil(() => app.CurrentPage is LiveDataCollapsedStatus, 20))
            {
                throw new InvalidOperationException("The app did not connect:\n" + string.Join("\n", app.Printed));
            }
            return app;
        }

        /// <summary>Calls a method by name, as the XAML or the platform would (e.g. a code-behind event handler).</summary>
        public object Invoke(object target, string method, params object[] arguments)
        {
            var found = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Single(m => m.Name == method && m.GetParameters().Length == arguments.Length);
            object result = null;
            OnMainThread(() => result = found.Invoke(target, arguments));
            return result;
        }

        /// <summary>Runs the action on the main thread, as the platform runs a tap's handler or command, so what
        /// it awaits comes back to the main thread; returns when the action has returned.</summary>
        public void OnMainThread(Action action)
        {
            bool done = false;
            Device.BeginInvokeOnMainThread(() =>
            {
                action();
                done = true;
            });
            RunUntil(() => done);
        }

        /// <summary>The first view of type T on the page (or under the view) that matches, as the user finds it on screen.</summary>
        public static T Find<T>(Element root, Func<T, bool> match = null) where T : Element
        {
            if (root is T found && (match == null || match(found)))
            {
                return found;
            }
            return ((IElementController)root).LogicalChildren.Select(child => Find(child, match)).FirstOrDefault(view => view != null);
        }

        /// <summary>Every view of type T under the page (or under the view, not counting it), in the order Find meets them.</summary>
        public static IEnumerable<T> FindAll<T>(Element root) where T : Element
        {
            foreach (var child in ((IElementController)root).LogicalChildren)
            {
                if (child is T found)
                {
                    yield return found;
                }
                foreach (var inner in FindAll<T>(child))
                {
                    yield return inner;
                }
            }
        }

        /// <summary>The user taps (or long-presses) a row of the page's list: its Android view is pressed on the main thread.</summary>
        public void Press(Page page, int row, bool longPress = false)
        {
            var rows = () => StandInHost.ViewOf(FindAll<ListView>(page).Single()) as Android.Views.ViewGroup;
            if (!RunUntil(() => rows()?.ChildCount > row))
            {
                throw new InvalidOperationException($"Row {row} of the list is not on screen.");
            }
            OnMainThread(() => _ = longPress ? rows().GetChildAt(row).PerformLongClick() : rows().GetChildAt(row).PerformClick());
        }

        /// <summary>The user taps a header of the side menu, or a sub-item under it.</summary>
        public void TapMenu(string header, string subItem = null)
        {
            var menu = (MasterPage)((MasterDetailPage)Application.Current.MainPage).Master;
            var headerItem = ((Shared.ViewModels.Menu.MasterPageViewModel)menu.BindingContext).MenuItems.Single(item => item.Title == header);
            if (subItem == null)
            {
                Invoke(menu, "Header_Tapped", new StackLayout { BindingContext = headerItem }, EventArgs.Empty);
            }
            else
            {
                Invoke(menu, "SubMenu_Tapped", new Label { BindingContext = headerItem.SubMenuItems.Single(item => item.Title == subItem) }, EventArgs.Empty);
            }
        }

        /// <summary>Runs the main loop until done() or the timeout; returns done().</summary>
        public bool RunUntil(Func<bool> done, double timeoutSeconds = 10)
        {
            return Android.OS.Looper.RunUntil(done, TimeSpan.FromSeconds(timeoutSeconds));
        }

        public void RunFor(double seconds)
        {
            Android.OS.Looper.RunFor(TimeSpan.FromSeconds(seconds));
        }

        private static Page Shown(Page page)
        {
            switch (page)
            {
                case NavigationPage navigation:
                    return Shown(navigation.CurrentPage);
                case FlyoutPage flyout:
                    return Shown(flyout.Detail);
                case MultiPage<Page> tabs:
                    return Shown(tabs.CurrentPage);
                default:
                    return page;
            }
        }

        private void OnPrinted(string line)
        {
            lock (printed)
            {
                printed.Add(line);
            }
        }

        /// <summary>What ending the app's process would undo, through the app's own code where it has a way: the
        /// pages disappear, a scan stops, the link is closed, popups close, the sonde leaves. The database connection
        /// has no such way (the next start must open the database of its own folders), so it is dropped by resetting
        /// the singleton; nor have the main loop's pending posts and timers (a live page's polling) and the broadcast
        /// receivers, which are dropped.</summary>
        private void End(double settleSeconds = 0)
        {
            StandInHost.Printed -= OnPrinted;
            bool ended = false;
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The window goes: its pages disappear, which stops what they run (e.g. the live data timer).
                Application.Current.MainPage = new ContentPage();
                // A scan it left running stops (else the next start's scan only cancels it); the app's own
                // disconnect, which also drops the live data state a new process would not have.
                Android.Bluetooth.BluetoothAdapter.DefaultAdapter.CancelDiscovery();
                LiveDataController.DisconnectDevice();
                while (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    await PopupNavigation.Instance.PopAsync();
                }
                ended = true;
            });
            // A scan still running is the adapter's, not the app's: it ends before the app's posts are dropped.
            RunUntil(() => ended && !Android.Bluetooth.BluetoothAdapter.DefaultAdapter.IsDiscovering);
            RunFor(settleSeconds);
            Android.OS.Looper.MainLooper.Quit();
            Android.Content.Context.DropReceivers();
            Sonde?.GoOutOfRange();
            DBController.Instance.Dispose();
            typeof(DatabaseController).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        }
    }
}
