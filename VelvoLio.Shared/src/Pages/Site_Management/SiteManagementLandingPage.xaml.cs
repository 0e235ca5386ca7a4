/*
 * Code-behind for a Xamarin.Forms page that lists sites through a SitesLandingPageViewModel and
 * turns user actions into selection changes, navigation or deletion. The view model is created
 * once in the constructor, set as the binding context and kept in a field, so every handler reads
 * and updates the same state. A row tap either toggles that site's selection, when selection mode
 * is visible, or opens its details page. The delete and transfer handlers work on the sites
 * currently marked as selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelvoLio.Common;
using VelvoLio.Interface;
using VelvoLio.Localization;
using VelvoLio.Models.DatabaseModels;
using VelvoLio.Shared.ViewModels.SiteManagement;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared.Pages.Site_Management
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class SiteManagementLandingPage : ContentPage
    {
        SitesLandingPageViewModel sitesLandingPageViewModel;
        /// <summary>
        /// Passed to the view model and also checked again when search is tapped.
        /// </summary>
        bool IsFilterMode { get; set; }
        public SiteManagementLandingPage (bool isFilterMode = false, string SiteName = null,string SiteDesc = null)
        {
            InitializeComponent();
            IsFilterMode = isFilterMode; 
            BindingContext = sitesLandingPageViewModel = new SitesLandingPageViewModel(IsFilterMode,SiteName,SiteDesc);
        }
        void CheckChanged(object sender, EventArgs e)
        {
            sitesLandingPageViewModel.CheckSelectionChanged();

        }
        async void SearchSiteTapped(object sender, EventArgs e)
        {
            // Search opens only if sites exist or in filter mode, and in filter mode this page is
            // then removed from the stack, so going back from search skips it.
            if (sitesLandingPageViewModel.SiteCount > 0 || IsFilterMode)
            {
                await Navigation.PushAsync(new SearchSitesPage());
            }

            if (IsFilterMode)
            {
                Navigation.RemovePage(this);
            }
        }
        async void DeleteSiteEvent(System.Object sender, System.EventArgs e)
        {
            if (sitesLandingPageViewModel.SelectedCount > 0)
            {
                // Deletion runs only when the delete button is chosen, since DisplayAlert returns
                // true for the accept button.
                if (await DisplayAlert("ALERT", "Do you want to delete these files", TranslateHelper.Instance.GetLocalizedString("Misc_DELETE"), TranslateHelper.Instance.GetLocalizedString("Misc_CANCEL")))
                {
                    sitesLandingPageViewModel.DeleteSelectedSites();
                }
            }
        }
        async void SiteItemTapped(object sender, System.EventArgs e)
        {
            var site = (sender as Grid).BindingContext as Site;
            // A binding context that is not a Site gives null here, and the tap is ignored.
            if (site != null)
            {
                if (sitesLandingPageViewModel.IsSelectionVisible)
                {
                    site.IsSelected = !site.IsSelected;
                    // Recount after toggling so the selection count and bar state match the flags
                    // on the sites.
                    sitesLandingPageViewModel.CheckSelectionChanged();
                }
                else
                {
                    await Navigation.PushAsync(new SiteDetailsPage(site));    
                }
            }

        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Keeps the navigation bar hidden if selection mode is still on when the page comes
            // back.
            if (sitesLandingPageViewModel.IsSelectionVisible)
            {
                sitesLandingPageViewModel.ShowNavigationBar = false;
            }
            if (sitesLandingPageViewModel.ListSites == null || sitesLandingPageViewModel.ListSites.Count == 0)
            {
                // Queued on the main thread so the alert is shown after appearing has finished.
                Device.BeginInvokeOnMainThread(async() =>
                {
                    await DisplayAlert("ALERT",TranslateHelper.Instance.GetLocalizedString("Site_NOSITESAVAILALBE"),"OK");
                });
            }
        }
        async void TransferSiteEvent(System.Object sender, System.EventArgs e)
        {
            var selectedSites = sitesLandingPageViewModel.ListSites.Where(f => f.IsSelected).ToList();
            List<string> siteNames = new List<string>();
            foreach (var site in selectedSites)
            {
               // The names follow the order of selectedSites, for example "North" becomes
               // "North.sit".
               siteNames.Add(site.SiteName + ".sit");
            }
            var pageName = PageNames.TransferSelection;
            // The outer await covers only the 100 ms delay and the queuing, not the page push.
            await Task.Run(async () =>
            {
                await Task.Delay(100);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (selectedSites.Count > 0)
                    {
                        await Navigation.PushAsync(new TransferPage(pageName, siteNames, null,selectedSites));
                    }
                    else
                    {
                        DependencyService.Get<IMessage>().ShowToastMessage("Please select at least one item");
                    }
                });
            });
            // Selection mode is turned off and the navigation bar is restored whether or not any
            // site was selected.
            sitesLandingPageViewModel.IsSelectionVisible = false;
            sitesLandingPageViewModel.ShowNavigationBar = true;
        }
    }
}
