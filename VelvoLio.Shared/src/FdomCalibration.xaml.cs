/*
 * Code-behind for a calibration page: it marks the shared live-data controller busy, binds a new
 * view model, and handles four buttons, two that confirm and then factory reset the RFU or QSU
 * parameter, and two that open a calibration view for it.
 */
using System;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models;
using VelvoLio.Shared.ViewModels.Misc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared
{    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FdomCalibration : ContentPage
    {
        private FdomCalibrationVM fdomCalibrationVM;
        public FdomCalibration()
        {
            LiveDataController.Instance.IsBusy = true;
            InitializeComponent();
            fdomCalibrationVM = new FdomCalibrationVM();
            // XAML bindings on this page resolve against this view model instance.
            BindingContext = fdomCalibrationVM;
        }

        private async void RFUFactoryReset_Clicked(object sender, EventArgs e)
        {
            // DisplayAlert yields true only for "Yes", so "No" leaves calibration untouched.
            if (await DisplayAlert("Factory Reset", "Do you want to factory reset the calibration?", "Yes", "No"))
            {
                fdomCalibrationVM.DoFactoryReset(FdomParam.RFU);
            }
        }

        private async void QSUFactoryReset_Clicked(object sender, EventArgs e)
        {
            if (await DisplayAlert("Factory Reset", "Do you want to factory reset the calibration?", "Yes", "No"))
            {
                fdomCalibrationVM.DoFactoryReset(FdomParam.QSU);
            }
        }

        private async void RfuCalibrate_Clicked(object sender, EventArgs e)
        {
            // Each tap pushes a new view, so earlier view state is not reused.
            await Navigation.PushAsync(new FdomCalibrationView(FdomParam.RFU));
        }

        private async void QsuCalibrate_Clicked_1(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new FdomCalibrationView(FdomParam.QSU));
        }
    }
}
