/*
 * Hosts turbidity calibration: the constructor marks the live-data controller busy, binds a new
 * view model and lets its ViewEvent pop this page; leaving the page sets the view model's
 * applyCalibPointClicked flag.
 */
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models.ResponseModels;
using VelvoLio.Shared.ViewModels.Misc;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TurbidityCalibrationView : ContentPage
	{
        TurbidityCalibrationViewModel viewModel;
        public TurbidityCalibrationView (AddressDataParamListModel selectedSensor)
		{
            InitializeComponent ();
            LiveDataController.Instance.IsBusy = true;
            viewModel = new TurbidityCalibrationViewModel();
            // The view model closes the page by raising ViewEvent.
            viewModel.ViewEvent += CanceClicked;
            BindingContext = viewModel;
          
        }
       
		async void CanceClicked()
		{
            await Navigation.PopAsync();
        }

		async void Report_Clicked(object sender, EventArgs e)
		{
             await Navigation.PushAsync(new CalibrationRecordView());
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if(viewModel!=null)
            { 
                      // This also runs when the record page is pushed on top, not only on close.
                      viewModel.applyCalibPointClicked = true; 

            }
        }

    }
}
