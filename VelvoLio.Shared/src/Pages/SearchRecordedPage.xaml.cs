/*
 * Code-behind for a search page: when the `viewModel` filter check passes, it opens a results page
 * seeded with the chosen criteria and takes itself out of the navigation stack.
 */
using VelvoLio.Shared.ViewModels.DataManagement;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchRecordedPage : ContentPage
    {
        public SearchRecordedPage()
        {
            InitializeComponent();
        }  
        
        /// <summary>
        /// go back to the previous page
        /// </summary>
        void BackButton_Clicked(object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
        }

        /// <summary>
        /// apply the searching
        /// </summary>
        void Apply_Clicked(object sender, System.EventArgs e)
        {
            // The results page opens only when ApplyFilter returns true; otherwise the user stays
            // on this page.
            if (viewModel.ApplyFilter() == true)
            {
                SearchResultPageViewModel viewModel1 = new SearchResultPageViewModel();
                SearchResultPage page = new SearchResultPage
                {
                    BindingContext = viewModel1
                };
                // The file, site, instrument and date-range criteria are copied from this page's
                // view model into the results view model.
                viewModel1.Initialize(viewModel.FileName, viewModel.SiteName, viewModel.InstrumentSerialNumber, viewModel.InstrumentName, viewModel.StartDate, viewModel.EndDate);
                Navigation.PushAsync(page);
                // Removing this page after the push means going back from the results skips the
                // search page.
                Navigation.RemovePage(this);
            }
        }


    }
}
