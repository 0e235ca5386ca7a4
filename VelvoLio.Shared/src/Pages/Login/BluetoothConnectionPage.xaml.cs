/*
 * Code-behind for a Xamarin.Forms page that creates a view model from the disconnected flag, binds
 * to it, and passes a tapped device to it to connect.
 */
using VelvoLio.Models;
using VelvoLio.Shared.ViewModels.Login;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared.Pages.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BluetoothConnectionPage : ContentPage
    {
        private BluetoothConnectionPageViewModel viewModel;

        public BluetoothConnectionPage(bool isDisconnected = false)
        {
            InitializeComponent();
            // The field keeps this same instance so the tap handler calls the bound view model.
            BindingContext = viewModel = new BluetoothConnectionPageViewModel(isDisconnected);
        }

        private async void lvDevices_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps on items that are not DeviceDetailModel are ignored.
            if (e.Item is DeviceDetailModel device)
            {
                await viewModel.ConnectToDevice(device);
            }
        }
    }
}
