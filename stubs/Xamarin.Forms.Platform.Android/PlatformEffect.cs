// Stand-in for Xamarin.Forms.Platform.Android's PlatformEffect: an effect whose Container is the Android view the
// platform made for its element (StandInPlatform).
using Android.Views;

namespace Xamarin.Forms.Platform.Android
{
    public abstract class PlatformEffect : PlatformEffect<ViewGroup, global::Android.Views.View>
    {
    }
}
