// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity: LoadApplication starts the app; with no
// renderer, StandInPlatform plays the renderer's part that the app's code depends on.
using Android.App;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        protected void LoadApplication(Application application)
        {
            Application.SetCurrentApplication(application);
            StandInPlatform.Start(application);
        }
    }
}
