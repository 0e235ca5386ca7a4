/*
 * Code-behind for a Xamarin.Forms page that builds its compiled XAML layout and binds it to a new
 * connections view model.
 */
using VelvoLio.Shared.ViewModels.Dashboard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared.Pages.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectionsPage : ContentPage
    {
        private ConnectionsPageViewModel viewModel;
        
        public ConnectionsPage()
        {
            InitializeComponent();

            // Each page gets its own view model, kept in the field and used by the XAML bindings.
            BindingContext = viewModel = new ConnectionsPageViewModel();
        }
    }
}
