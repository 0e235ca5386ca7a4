// Stand-in: what the phone shows the user (pages, toasts, alerts, popups, e-mails, calls) is printed here, and the
// host's settings (environment variables, or the launcher's --name=value arguments) are read here.
using System;
using System.Linq;

namespace Xamarin.Forms.Platform.Android
{
    public static class StandInHost
    {
        public static event Action<string> Printed;

        /// <summary>The user's answer to an alert (title, message, accept, cancel): true taps accept. Default: the
        /// setting VELVOLIO_ALERT_ANSWER, accept or cancel (default accept).</summary>
        public static Func<string, string, string, string, bool> AlertAnswer { get; set; } =
            (title, message, accept, cancel) => Setting("VELVOLIO_ALERT_ANSWER", "accept") != "cancel";

        /// <summary>The button tapped in an action sheet (title, cancel, destruction, buttons). Default: the button
        /// the setting VELVOLIO_ACTION_SHEET names, else the first button (cancel if there is none).</summary>
        public static Func<string, string, string, string[], string> ActionSheetAnswer { get; set; } =
            (title, cancel, destruction, buttons) =>
            {
                var named = Setting("VELVOLIO_ACTION_SHEET");
                return named != null && buttons.Concat(new[] { cancel, destruction }).Contains(named) ? named : buttons.FirstOrDefault() ?? cancel;
            };

        /// <summary>Stand-in only: the Android view of an element of a page shown, for the user to press (a list's
        /// view holds its rows' views); null for an element not shown.</summary>
        public static global::Android.Views.View ViewOf(Element element)
        {
            return StandInPlatform.ViewOf(element);
        }

        public static void Print(string line)
        {
            Console.WriteLine(line);
            Printed?.Invoke(line);
        }

        /// <summary>A setting, read at the time of the call.</summary>
        public static string Setting(string name, string defaultValue = null)
        {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }
}
