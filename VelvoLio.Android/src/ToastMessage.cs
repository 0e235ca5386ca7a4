using Android.Widget;
using VelvoLio.Interface;
using Xamarin.Forms;

namespace VelvoLio.Droid
{
    /// <summary>
    /// Short toast; callers call from any thread, so it is shown from the main thread.
    /// </summary>
    public class ToastMessage : IMessage
    {
        public void ShowToastMessage(string message)
        {
            Device.BeginInvokeOnMainThread(() => Toast.MakeText(Android.App.Application.Context, message, ToastLength.Short).Show());
        }
    }
}
