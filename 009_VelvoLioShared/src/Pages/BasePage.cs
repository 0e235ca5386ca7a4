using Xamarin.Forms;

namespace VelvoLio.Shared.Pages
{
    /// <summary>
    /// Root type of the calibration pages' XAML.
    /// </summary>
    public class BasePage : ContentPage
    {
    }
}
