/*
 * Code-behind for a page that creates an ImportFileListViewModel and binds it. While the page is
 * shown it sets LiveDataController busy and keeps the screen on. On leaving, it resets both and
 * cancels the view model's bin-file work, but only when
 * Utility.Instance.IsInAppNavigationFromImport is set. Tapped list items are handed to the view
 * model for download.
 */
using VelvoLio.Common;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models.ResponseModels;
using VelvoLio.Shared.Pages.Menu;
using VelvoLio.Shared.ViewModels.DataManagement;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImportFileListView : ContentPage
    {
        private VelvoLio.Shared.ViewModels.DataManagement.ImportFileListViewModel importFileListViewModel;
        public ImportFileListView()
        {
            InitializeComponent();
            importFileListViewModel = new ImportFileListViewModel();
            BindingContext = importFileListViewModel;
        }

        /// <summary>
        /// Requires the page two levels below a BralevoMasterDetailPage; otherwise the cast yields
        /// null and the assignment throws.
        /// </summary>
        private void OpenMainMenu_Tapped(object sender, EventArgs e)
        {
            (pageImportedFiles.Parent.Parent as BralevoMasterDetailPage).IsPresented = true;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            LiveDataController.Instance.IsBusy = true;
            DeviceDisplay.KeepScreenOn = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // When this flag is false, busy and keep-screen-on remain set after the page
            // disappears.
            if (Utility.Instance.IsInAppNavigationFromImport)
            {
                importFileListViewModel.CancelBinFilesCommand();
                LiveDataController.Instance.IsBusy = false;
                DeviceDisplay.KeepScreenOn = false;
            }
        }


        private void lstExoData_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // A tapped item that is not a FileImportDetailsModel reaches DowloadFile as null.
            importFileListViewModel.DowloadFile(e.Item as FileImportDetailsModel);
        }
    }
}
