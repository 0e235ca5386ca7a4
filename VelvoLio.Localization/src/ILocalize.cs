using System.Globalization;

namespace VelvoLio.Localization
{
    /// <summary>
    /// Platform service that switches the app's culture; implemented by the app head.
    /// </summary>
    public interface ILocalize
    {
        void SetLocale(CultureInfo ci);
    }
}
