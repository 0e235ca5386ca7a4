using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using VelvoLio.Models;
using VelvoLio.Models.DatabaseModels;
using VelvoLio.Shared.ViewModels;
using VelvoLio.Shared.ViewModels.App_Setting;

using Microsoft.AppCenter.Crashes;
using VelvoLio.Controllers;

namespace VelvoLio.Shared.Pages.App_Setting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParameterSettingPage : ContentPage
    {
        ParameterSettingPageViewModel viewModel;

        public ParameterSettingPage()
        {
            InitializeComponent();

            // The page keeps its view model, which also serves as binding context so the list's
            // SensorSet binding resolves.
            BindingContext = viewModel = new ParameterSettingPageViewModel();

        }

        private async void SensorList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            // A tapped item that is not a SensorSet still navigates, passing a null name. The
            // stored SensorSet is named in full: the display SensorSet of this namespace
            // (ParameterSettingsPage.cs) would hide it.
            VelvoLio.Models.DatabaseModels.SensorSet itemSelected = e.Item as VelvoLio.Models.DatabaseModels.SensorSet;
            await Navigation.PushAsync(new IntermediatePage(itemSelected?.SensorSetName));
        }
    }
}
