/*
 * Provides the Android App Center key as a compile-time constant.
 */
namespace VelvoLio.Common
{
    public class AppCenterKeys
    {
        public const string ANDROID = "<APP_CENTER_ANDROID_APP_SECRET>";
    }
}
