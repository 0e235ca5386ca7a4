/*
 * A Xamarin.Forms page that binds to one MainPageViewModel, created in the constructor, and passes
 * its UI events to it. When built, it asks the view model to turn Bluetooth on if it is off. Each
 * time the page appears, it fetches devices only when the "BluetoothAutoConnect" preference is
 * true, which defaults to false. Device taps connect only while Bluetooth is on; otherwise an
 * alert is shown. Leaving the page records it as the previous page in ApplicationState, and the
 * back button cancels any visible scan and uninitializes the connection before the normal back
 * handling.
 */
using System;

using Xamarin.Forms;

using VelvoLio.Shared.ViewModels.Dashboard;
using VelvoLio.Models;
using Rg.Plugins.Popup.Services;
using VelvoLio.Shared.ViewModels.DataModels;
using Xamarin.Essentials;

namespace VelvoLio.Shared
{
    public partial class LandingPage : ContentPage
    {
        MainPageViewModel vmMainPage;

        public LandingPage()
        {
            InitializeComponent();
            if (vmMainPage == null)
                vmMainPage = new MainPageViewModel();

            BindingContext = vmMainPage;
            if (!vmMainPage.IsBluetoothOn)
            {
                vmMainPage.TurnOnBluetooth();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (Preferences.Get("BluetoothAutoConnect", false))
            {
                vmMainPage.GetAllDevices();
            }

        }

        protected override void OnDisappearing()
        {
            ApplicationState.Instance.PreviousPage = ApplicationPage.LandingPage;

            base.OnDisappearing();

        }

        async void lvDevices_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if(vmMainPage.IsBluetoothOn)
            {
                // Connects only when a device list exists and a device is selected; if either is
                // null, the tap does nothing.
                if (vmMainPage.ListDeviceName != null && vmMainPage.SelectedDevice != null)
                {
                    vmMainPage.ConnectOnTap();
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Alert", "Please turn Bluetooth On and then connect.", "OK");
            }
        }

        void CancelScan()
        {
            // The view model is asked to cancel only while gdProg is visible; otherwise this call
            // has no effect.
            if (gdProg.IsVisible)
            {
                vmMainPage.CancelScan();
            }
        }

        void btnCancelScan_Clicked(object sender, EventArgs e)
        {
            vmMainPage.IsDisconnectVisible = false;
            vmMainPage.IsConnected = false;
            CancelScan();
        }

        async void btnShowLiveData_Clicked(object sender, EventArgs e)
        {
            // Clears the list selection before navigating, so no device stays selected when the
            // user comes back.
            lvDevices.SelectedItem = null;
            await Navigation.PushAsync(new LiveDataList());

        }

        void ViewCell_Tapped(object sender, EventArgs e)
        {
            ((ViewCell)sender).View.BackgroundColor = Color.FromHex("#c7e1ed");
        }

        async void btnOfflineLiveData_Clicked(object sender, EventArgs e)
        {
        }

        async void btnShowLiveNoStatus_Clicked(object sender, EventArgs e)
        {
            // Starts live data and pushes the page only when the list is visible, has a source and
            // holds at least one device name.
            if (vmMainPage.IsListVisible && lvDevices.ItemsSource != null && vmMainPage.ListDeviceName != null && vmMainPage.ListDeviceName.Count > 0)
            {
                vmMainPage.StartLiveData();
                await Navigation.PushAsync(new LiveDataCollapsedStatus());
            }
        }

        void btnReadFromDevice_Clicked(object sender, EventArgs e)
        {
            vmMainPage.ImportDataFromExoDevice();
        }

        protected override bool OnBackButtonPressed()
        {
            CancelScan();
            // Runs after CancelScan, so any visible scan is stopped before the connection is torn
            // down.
            vmMainPage.UnInitializeConnection();
            return base.OnBackButtonPressed();
        }


    }
}
