using VelvoLio.DatabaseInterface.Templates;
using VelvoLio.Shared.Entities;
using VelvoLio.Shared.GlobalUtils;
using VelvoLio.Shared.Loggers;
using VelvoLio.Shared.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared.Pages.Deployment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvancedTemplatePage : ContentPage
	{
		public AdvancedTemplatePage ()
		{
			// Builds the controls declared in XAML; named elements stay null until this runs.
			InitializeComponent ();
		}
	}
}
