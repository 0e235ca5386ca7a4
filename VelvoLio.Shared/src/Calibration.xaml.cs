/*
 * Xamarin.Forms page for calibrating one selected sensor. The constructor marks the shared
 * live-data controller busy and binds a view model built from that sensor. The button handlers
 * either push the turbidity calibration page for the same sensor, push the calibration record
 * page, or ask for confirmation before the view model runs a factory reset.
 */
using System;
using Xamarin.Forms;
using VelvoLio.Models.ResponseModels;
using VelvoLio.Shared;
using VelvoLio.Shared.Helpers;
using VelvoLio.Shared.ViewModels;
using VelvoLio.Controllers;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Interface;
using VelvoLio.Shared.ViewModels.Misc;

namespace VelvoLio.Shared
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class Calibration : ContentPage
    {
        private CalibrationViewModel calibrationViewModel;
        private AddressDataParamListModel sensor;

        public Calibration(AddressDataParamListModel selectedSensor)
        {
            LiveDataController.Instance.IsBusy = true;

            this.InitializeComponent();
                        
            // Kept so the calibrate button can pass the same sensor object to the next page.
            sensor = selectedSensor;
            calibrationViewModel = new CalibrationViewModel(selectedSensor);

            this.BindingContext = calibrationViewModel;
        }

        private async void Calibrate_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new TurbidityCalibrationView(sensor));
        }
        private async void FactoryReset_Clicked(object sender, EventArgs e)
        {
            var isDelete = await DisplayAlert("Factory Reset", "Do you want to factory reset the calibration?", "Yes", "No");
            // Only a "Yes" answer resets; "No" returns false and does nothing.
            if (isDelete == true)
            {
                calibrationViewModel.DoFactoryReset();
            }
        }

        private async void Report_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new CalibrationRecordView());
        }

    }
}
