/*
 * Xamarin.Forms tabbed settings page whose content comes from its XAML, compiled at build time.
 */
using VelvoLio.Shared.Pages.App_Setting;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared.Pages.App_Setting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppSettingTabbedPage : TabbedPage
    {
        public AppSettingTabbedPage()
        {
            // Builds the page from its XAML; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
