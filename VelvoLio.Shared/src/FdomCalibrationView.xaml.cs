/*
 * Page that shows a calibration view model built from the given parameter, closes itself when the
 * view model raises ViewEvent, and sets that view model's applyCalibPointClicked flag whenever the
 * page leaves the screen.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VelvoLio.Models;
using VelvoLio.Localization;
using VelvoLio.Shared.ViewModels.Misc;
using VelvoLio.Controllers.Functionality;
namespace VelvoLio.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FdomCalibrationView : ContentPage
    {
        private FdomCalibrationViewModel viewModel;
        public FdomCalibrationView(FdomParam fdomParam)
        {
            InitializeComponent();
            LiveDataController.Instance.IsBusy = true;
           
            viewModel = new FdomCalibrationViewModel(fdomParam);
            // Subscribing before the view model becomes the BindingContext means any ViewEvent it
            // raises pops this page off the navigation stack.
            viewModel.ViewEvent += CanceClicked;
            BindingContext = viewModel;
        }
       

        private async void CanceClicked()
        { 
            await  Navigation.PopAsync();
           
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (viewModel != null) {
                // This also runs after the pop started by ViewEvent, so the flag is set however
                // the page was left.
                viewModel.applyCalibPointClicked = true;
            }
        }

    }
}
