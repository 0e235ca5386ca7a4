using VelvoLio.Shared.ViewModels;
using Xamarin.Forms;

namespace VelvoLio.Shared.Pages
{
    /// <summary>
    /// Root type of the calibration pages' XAML; hands the page's appearing to its view model.
    /// </summary>
    public class BasePage : ContentPage
    {
        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as VMBase)?.OnAppearing();
        }
    }
}
