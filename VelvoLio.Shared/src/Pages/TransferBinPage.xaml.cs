/*
 * Code-behind for a page listing downloaded bin files, where the user can select several and pass
 * their file names on to a TransferPage. While selection mode is on, tapping a row toggles it, and
 * both taps and checkbox changes ask viewModel to re-evaluate the selection. The transfer handler
 * gathers the selected names and then leaves selection mode. On appearing, the page hides the
 * navigation bar in selection mode and alerts if no files exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelvoLio.Common;
using VelvoLio.Controller.Functionality;
using VelvoLio.Interface;
using VelvoLio.Models.ResponseModels;
using VelvoLio.Shared.Pages.Menu;
using VelvoLio.Shared.ViewModels.DataManagement;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferBinPage : ContentPage
    {
        public TransferBinPage()
        {
            InitializeComponent();
        }

        void MenuButton_Clicked(object sender, System.EventArgs e)
        {
            // The master-detail page sits two levels up the parent chain; setting IsPresented
            // opens its side menu.
            var contentPage = this.Parent.Parent as BralevoMasterDetailPage;
            contentPage.IsPresented = true;
        }

        void ItemClicked(object sender, System.EventArgs e)
        {
            if (viewModel.IsSelectionVisible)
            {
                // Each row is a Grid whose BindingContext is that row's file model.
                var file = (sender as Grid).BindingContext as FileImportDetailsModel;
                file.IsSelected = !file.IsSelected;
                this.viewModel.CheckSelectionChanged();
            }
        }

        private void CheckChanged(object sender, EventArgs e)
        {
            this.viewModel.CheckSelectionChanged();
        }

        private async void SelectedTopBar_TransferEvent(object sender, System.EventArgs e)
        {
            var selectedItems = this.viewModel.DownloadedBinFiles.Where(f => f.IsSelected).ToList();
            List<string> fileNames = new List<string>();
            foreach (var item in selectedItems)
            {
                fileNames.Add(item.FileName);
            }
            PageNames pageName = PageNames.TransferBinPage;
            // The awaited task finishes once the navigation is queued, not when the page is
            // pushed, so the lines after it can run before TransferPage appears.
            await Task.Run(async () =>
            {
                await Task.Delay(100);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (selectedItems.Count > 0)
                    {
                        await Navigation.PushAsync(new TransferPage(pageName, fileNames));
                    }
                    else
                    {
                        // With nothing selected, a toast is shown instead, though selection mode
                        // is still cleared below.
                        DependencyService.Get<IMessage>().ShowToastMessage("Please select at least one item");
                    }
                });
            });
            this.viewModel.IsSelectionVisible = false;
            this.viewModel.ShowNavigationBar = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Returning to the page while selection mode is still on keeps the navigation bar
            // hidden.
            if (this.viewModel.IsSelectionVisible)
            {
                this.viewModel.ShowNavigationBar = false;
            }
            if (this.viewModel.DownloadedBinFiles == null || this.viewModel.DownloadedBinFiles.Count == 0)
            {
                UIMessageController.DisplayAlert("ALERT", "No imported files available at this time.", "OK");
            }
        }
    }
}
