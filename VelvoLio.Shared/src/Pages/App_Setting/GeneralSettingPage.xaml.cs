/*
 * Settings page whose picker and switch handlers copy each new choice into the bound view model
 * and save it. The two CSV choices are saved through DBController.Instance.SetPreference under
 * their own keys, while the Bluetooth auto-connect flag goes to Xamarin.Essentials Preferences.
 */
using VelvoLio.Controllers.Functionality;
using VelvoLio.Shared.ViewModels.App_Setting;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared.Pages.App_Setting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GeneralSettingPage : ContentPage
    {
        GeneralSettingPageViewModel vm;
        public GeneralSettingPage()
        {
            InitializeComponent();
            // The same instance is kept in the field and set as BindingContext, so the handlers
            // update the object the page's bindings read.
            BindingContext = vm = new GeneralSettingPageViewModel();
        }

        void CSVDelimitingChar_SelectedIndexChanged(object sender, EventArgs e)
        {
            Picker picker = (Picker)sender;
            
            // The stored value is the item's text, not its index.
            vm.SelectedCSVDelimitingChar= picker.Items[picker.SelectedIndex];
            DBController.Instance.SetPreference("SelectedCSVDelimitingChar", vm.SelectedCSVDelimitingChar);
        }

        void CSVExportType_SelectedIndexChanged(object sender, EventArgs e)
        {
            Picker picker = (Picker)sender;

            vm.SelectedCSVExportType = picker.Items[picker.SelectedIndex];
            DBController.Instance.SetPreference("SelectedCSVExportType", vm.SelectedCSVExportType);
        }

        void IsBluetoothDeviceAutoConnect_Toggled(object sender, ToggledEventArgs e)
        {
            Switch switchStatus = (Switch)sender;
            vm.IsBluetoothDeviceAutoConnect = switchStatus.IsToggled;
            // Unlike the CSV settings, this one is stored under the key "BluetoothAutoConnect".
            Preferences.Set("BluetoothAutoConnect", vm.IsBluetoothDeviceAutoConnect);
        }
    }
}
