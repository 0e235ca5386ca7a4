/*
 * Collects site search input through its own view model and, when the filter applies, opens the
 * landing page with the entered name and description.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VelvoLio.Shared.ViewModels.SiteManagement;

namespace VelvoLio.Shared.Pages.Site_Management
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SearchSitesPage : ContentPage
	{
		private SearchSitesViewModel vm;

		public SearchSitesPage()
		{
			InitializeComponent();
			BindingContext = vm = new SearchSitesViewModel();
		}

		private void BackButton_Clicked(object sender, EventArgs e)
		{
			Navigation.PopAsync();
		}

		private void Apply_Clicked(object sender, EventArgs e)
		{
			// A false result leaves the user on this page.
			if (vm.ApplyFilter())
			{
				Navigation.PushAsync(new SiteManagementLandingPage(true, vm.SiteName, vm.SiteDescription));
				// Removing this page after the push makes back navigation skip the search form.
				Navigation.RemovePage(this);
			}
		}
	}
}
