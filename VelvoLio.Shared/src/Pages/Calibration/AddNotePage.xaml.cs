/*
 * Code-behind for a page whose XAML is compiled at build time; it only builds its declared
 * controls on top of BasePage.
 */
using VelvoLio.Shared.Pages;
using VelvoLio.Shared.ViewModels.Calibration;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared.Pages.Calibration
{
    /// <summary>
    /// Add Note page
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddNotePage : BasePage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AddNotePage()
        {
            // Builds the controls declared in XAML, so any code using them must run after this
            // call.
            InitializeComponent();
        }
    }
}
