/*
 * Displays one site and lets the user delete it after a confirmation dialog, or edit it on a
 * pushed CreateSitePage. The constructor that takes a site stores it, shows its name as the title
 * and binds a CreateSiteViewModel built from it, which later performs the delete.
 */
using System;

using VelvoLio.Models.DatabaseModels;
using VelvoLio.Localization;
using VelvoLio.Shared.ViewModels.SiteManagement;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared.Pages.Site_Management
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SiteDetailsPage : ContentPage
    {
        private CreateSiteViewModel vmCreateSite;

        public Site Site { get; set; }




        public SiteDetailsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The site may be null; the title then becomes null, yet the view model is still created.
        /// </summary>
        public SiteDetailsPage(Site site)
        {
            InitializeComponent();
            this.Title = site?.SiteName;
            this.Site = site;

            BindingContext = this.vmCreateSite = new CreateSiteViewModel(site);

        }

        async void DeleteSite_Clicked(object sender, EventArgs e)
        {
            if (Site != null)
            {

                // DisplayAlert returns true only for the accept button, so deletion runs only when
                // the user picks the localized delete choice.
                if (await DisplayAlert("ALERT", TranslateHelper.Instance.GetLocalizedString("Site_DELETESITE"), TranslateHelper.Instance.GetLocalizedString("Misc_DELETE"), TranslateHelper.Instance.GetLocalizedString("Misc_CANCEL")))
                {
                    await vmCreateSite.DeleteSite(Site);
                }

            }
        }

        void EditSite_Clicked(object sender, EventArgs e)
        {
            if (Site != null)
            {
                // The push is not awaited, so the handler returns before navigation completes.
                Navigation.PushAsync(new CreateSitePage(Site));

            }
        }



    }
}
