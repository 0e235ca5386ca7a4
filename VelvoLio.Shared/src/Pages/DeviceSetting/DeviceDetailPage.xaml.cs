/*
 * Shows one device's settings through a view model built from the given settings and hardware
 * type, and makes tapped mounting-type items act as a single choice by tracking the last checked
 * item on that view model.
 */
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models.Domain.Common;
using VelvoLio.Models.ResponseModels;
using VelvoLio.Shared.ViewModels.DeviceSetting;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared.Pages.DeviceSetting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceDetailPage : ContentPage
    {
        private DeviceDetailViewModel vm;

        public DeviceDetailPage(AddressDataParamListModel deviceSettingInfo, HardwareType deviceType)
        {
            InitializeComponent();
            // Templates are assigned after InitializeComponent, because the lists declared in XAML
            // exist only from then on.
            mountingTypesList.ItemTemplate = CreateSelectableItemTemplate();
            referenceTempsList.ItemTemplate = CreateSelectableItemTemplate();
            // The view model is also kept in a field so the tap handler can reach its last checked
            // item.
            BindingContext = vm =new DeviceDetailViewModel(deviceSettingInfo, deviceType);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Sets the shared busy flag each time the page appears, not only on first display.
            LiveDataController.Instance.IsBusy = true;
        }

        private void Row_OnTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item != null && e.Item is MountingType)
            {
                MountingType item = (MountingType)e.Item;
                // Clears the previous item only when a different one is tapped, so re-tapping the
                // current choice leaves it selected.
                if (vm.lastItemChecked != null && vm.lastItemChecked.IsSelected && vm.lastItemChecked != e.Item)
                {
                    vm.lastItemChecked.IsSelected = false;
                }
                item.IsSelected = true;
                vm.lastItemChecked = item;
                ((ListView)sender).SelectedItem = null;
                
            }
        }
    }
}
