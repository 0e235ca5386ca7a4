/*
 * Sets up one page for creating a new site or editing an existing one, and the constructor used
 * decides the title, whether the date view shows and how the view model starts.
 */
using VelvoLio.Shared.ViewModels.SiteManagement;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VelvoLio.Shared.Views;
using VelvoLio.Models.DatabaseModels;

namespace VelvoLio.Shared.Pages.Site_Management
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateSitePage : ContentPage
    {
        private CreateSiteViewModel createSiteViewModel;

        public CreateSitePage()
        {
            // This must run first, because dateView exists only after the XAML has loaded.
            InitializeComponent();
            dateView.IsVisible = true;
            this.Title = "Create Site";
            BindingContext = createSiteViewModel = new CreateSiteViewModel();
        }

        public CreateSitePage(Site site)
        {
            InitializeComponent();
            dateView.IsVisible = false;
            this.Title = "Edit Site";
            // The view model is built from the given site, kept in the field and made the binding
            // context for the page's bindings.
            BindingContext = createSiteViewModel = new CreateSiteViewModel(site);
        }
    }
}
