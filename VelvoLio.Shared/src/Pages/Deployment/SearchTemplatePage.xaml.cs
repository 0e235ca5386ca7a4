/*
 * Code-behind for a Xamarin.Forms page that binds a SearchTemplateViewModel and, once the view
 * model accepts the filter, swaps itself for a DeploymentTemplateList built from the entered
 * values.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VelvoLio.Shared.ViewModels.Deployment;

namespace VelvoLio.Shared.Pages.Deployment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchTemplatePage : ContentPage
    {
        SearchTemplateViewModel vm;

        public SearchTemplatePage(bool IsFilterMode)
        {
            InitializeComponent();

            // The same instance is kept in vm so Apply_Clicked reads the values the bindings
            // wrote.
            BindingContext = vm = new SearchTemplateViewModel(IsFilterMode);
        }

        void BackButton_Clicked(object sender, System.EventArgs e) => Navigation.PopAsync();

        void Apply_Clicked(object sender, EventArgs e)
        {
            if (vm.ApplyFilter())
            {
                Navigation.PushAsync(new DeploymentTemplateList(true, vm.TemplateName, vm.SiteName, vm.FilePrefix));
                // Removing this page after the push means going back from the list skips the
                // search form.
                Navigation.RemovePage(this);
            }
        }
    }
}
