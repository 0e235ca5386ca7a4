using System;
using Xamarin.Forms;

namespace VelvoLio.Controller.Functionality
{
    /// <summary>
    /// Alerts shown on the current page. Each call only queues the alert on the main thread and
    /// returns at once; the answer, where asked for, goes to the callback.
    /// </summary>
    public static class UIMessageController
    {
        public static void DisplayCustomAlert(string message)
        {
            DisplayAlert("Alert", message, "OK");
        }

        public static void DisplayAlert(string title, string msg, string accept)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.DisplayAlert(title, msg, accept);
            });
        }

        public static void DisplayAlert(string title, string msg, string accept, string cancel, Action<bool> onResult)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                bool answer = await Application.Current.MainPage.DisplayAlert(title, msg, accept, cancel);
                onResult?.Invoke(answer);
            });
        }
    }
}
