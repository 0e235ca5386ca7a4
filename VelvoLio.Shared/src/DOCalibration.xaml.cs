/*
 * Page for one selected sensor that offers three calibration modes and a factory reset. The
 * constructor keeps the sensor and builds a view model from it as the binding context. Each
 * calibrate button opens a DoCalibrationView with that same sensor, and the reset button asks for
 * confirmation first.
 */
using VelvoLio.Common;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models.ResponseModels;
using VelvoLio.Shared.ViewModels.Misc;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DOCalibration : ContentPage
    {
        DOCalibrationVM doCalibrationVM;
        AddressDataParamListModel sensor;
        public DOCalibration(AddressDataParamListModel selectedSensor)
        {
            sensor=selectedSensor;
            // Raises the busy flag on the shared LiveDataController instance before the page's
            // controls are created.
            LiveDataController.Instance.IsBusy = true;
            InitializeComponent();
            // The view model gets the same sensor the calibration views receive, and is bound only
            // after InitializeComponent.
            doCalibrationVM=new DOCalibrationVM(sensor);
            this.BindingContext = doCalibrationVM;
        }


        private async void CalibrateSat_Clicked(object sender, EventArgs e)
        {
            // The three calibrate handlers differ only in the DOCalibParam value passed along with
            // the sensor.
            await Navigation.PushAsync(new DoCalibrationView(DOCalibParam.AtmosphericCalib,sensor));
        }

        private async void CalibrateMgL_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new DoCalibrationView(DOCalibParam.OneZero,sensor));
        }

        private async void CalibrateLocal_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new DoCalibrationView(DOCalibParam.DOCalibration,sensor));
        }

        private async void FactoryReset_Clicked(object sender, EventArgs e)
        {
            // DisplayAlert yields true only for "Yes"; any other answer leaves the calibration
            // unchanged.
            if (await DisplayAlert("Factory Reset", "Do you want to factory reset the calibration?", "Yes", "No"))
            {
                doCalibrationVM.DoFactoryReset();
            }
        }
    }
}
