/*
 * Shows a list of instruments and sensors bound to a view model and opens the calibration page of
 * a tapped sensor. The constructor binds one view model instance, and the tap handler reads that
 * instance's deployment status to decide what a tap does.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models;
using VelvoLio.Common;
using VelvoLio.Localization;
using VelvoLio.Shared.ViewModels.Misc;
using VelvoLio.Models.ResponseModels;
using VelvoLio.Models.Domain.Common;

namespace VelvoLio.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalibrationMainPage : ContentPage
    {
        private CalibrationMainPageViewModel calibrationMainPageViewModel;

        public CalibrationMainPage()
        {
            InitializeComponent();
            LiveDataController.Instance.IsBusy = true;
            calibrationMainPageViewModel = new CalibrationMainPageViewModel();
            // The tap handler reads the same view model instance that the XAML bindings use.
            BindingContext = calibrationMainPageViewModel;
        }

        /// <summary>
        /// The calibration page of the sensor (turbidity, optical DO or fDOM); null for any other
        /// device.
        /// </summary>
        public static Page SensorPage(AddressDataParamListModel sensor)
        {
            // Only turbidity and optical DO pages receive the tapped sensor; the fDOM page is
            // built without it.
            switch (sensor.HardwareType)
            {
                case HardwareType.Turbidity:
                    return new Calibration(sensor);
                case HardwareType.Optical_DO:
                    return new DOCalibration(sensor);
                case HardwareType.fDOM:
                    return new FdomCalibration();
                default:
                    // Callers must check for null; any other hardware type opens no page.
                    return null;
            }
        }

        private async void Fdom_Clicked(object sender, EventArgs e)
        {
           
        }

        private async void lvInstrumentAndSensorsDevices_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Only a Deployed status opens a page; PreDeployed asks whether to stop deployment,
            // and any other status calls IsSondeDeployed instead.
            if (calibrationMainPageViewModel.CurrentSondeDeployedStatus== SondeDeploymentStatus.Deployed)
            {
                // The `as` cast yields null for items of other types, so those taps are ignored.
                AddressDataParamListModel addressDevice = (e.Item as AddressDataParamListModel);
                if (addressDevice != null)
                {
                    int Port = addressDevice.Port;
                    Page page = SensorPage(addressDevice);
                    if (page != null)
                    {
                        await Navigation.PushAsync(page);
                    }
                }               
            }
            else if(calibrationMainPageViewModel.CurrentSondeDeployedStatus == SondeDeploymentStatus.PreDeployed)
            {
                // DisplayAlert returns true only when "Yes" is chosen, so deployment stops only
                // after the user confirms.
                if(await DisplayAlert("Stop Deployment","Sonde Deployed. Do you want to stop deployment?","Yes","No"))
                    calibrationMainPageViewModel.StopSondeDeployment();
            }
            else
                calibrationMainPageViewModel.IsSondeDeployed();
        }
    }
}
