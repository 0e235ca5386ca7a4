// Stand-in for Android.Widget.Toast: a toast shown is printed ("toast: <text>").
using Android.Content;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0
    }

    public class Toast : Java.Lang.Object
    {
        private readonly string text;

        private Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public void Show()
        {
            StandIn.Print("toast: " + text);
        }
    }
}
