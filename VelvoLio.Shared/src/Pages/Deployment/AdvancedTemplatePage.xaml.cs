/*
 * Xamarin.Forms page whose content comes entirely from its build-time compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared.Pages.Deployment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvancedTemplatePage : ContentPage
	{
		public AdvancedTemplatePage ()
		{
			// Creates the XAML-declared controls; they are null before this call.
			InitializeComponent ();
		}
	}
}
