/*
 * Shows a Xamarin.Forms device list page whose view model serves as binding context; tapping an
 * item passes that item's address and hardware type to the view model.
 */
using VelvoLio.Models.ResponseModels;
using VelvoLio.Shared.ViewModels.DeviceSetting;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared.Pages.DeviceSetting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceSettingListPage : ContentPage
    {
        DeviceSettingListViewModel vm;
        public DeviceSettingListPage()
        {
            InitializeComponent();
            // The same instance is stored in the field so the tap handler talks to the bound view
            // model.
            BindingContext = vm = new DeviceSettingListViewModel();
        }

        private void DeviceList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var device = e.Item as AddressDataParamListModel;
            vm.DeviceSettingInfo(device.Address, device.HardwareType);
        }
    }
}
