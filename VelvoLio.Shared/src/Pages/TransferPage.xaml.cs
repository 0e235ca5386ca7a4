/*
 * Shows a transfer screen whose view model gets only the inputs that suit the calling page, binds
 * the page to that view model, and goes back one page when the back button is clicked.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VelvoLio.Models.DatabaseModels;
using VelvoLio.Models;
using VelvoLio.Shared.ViewModels.DataManagement;
using VelvoLio.Common;



namespace VelvoLio.Shared.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferPage : ContentPage
    {
        /// <summary>
        /// Set once in the constructor; it is also the only sign of whether a named branch already
        /// matched.
        /// </summary>
        private TransferPageViewModel viewModel;
        public TransferPage(PageNames pageName, List<string> FileNames, List<CreateDeployTemplateModel> templateModel = null, List<Models.DatabaseModels.Site> selectedSites = null)
        {
            InitializeComponent();

            // The four page names below choose what is passed on; every other page (recorded
            // data, templates, sites, .bin files) passes all it was given.
            if (pageName == PageNames.DownloadPage)
            {
                // Any template list passed in is dropped here.
                BindingContext = viewModel = new TransferPageViewModel(pageName, FileNames, selectedSites: selectedSites);   
            }

            if (pageName == PageNames.UploadPage)
            {
                // Any selected sites passed in are dropped here.
                BindingContext = viewModel = new TransferPageViewModel(pageName, FileNames,templateModel: templateModel);
            }

            if (pageName == PageNames.DownloadFileTransferPage || pageName == PageNames.UploadFileTransferPage)
            {
                BindingContext = viewModel = new TransferPageViewModel(pageName, FileNames);

            }

            // Each branch above assigns viewModel, so null means no branch matched.
            if (viewModel == null)
            {
                BindingContext = viewModel = new TransferPageViewModel(pageName, FileNames, templateModel, selectedSites);
            }
        }

        void BackButton_Clicked(object sender, EventArgs e)
        {
           
            // The returned task isn't awaited, so the handler returns before the pop finishes.
            Navigation.PopAsync();
        }
    }
}
