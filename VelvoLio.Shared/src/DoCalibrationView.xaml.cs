/*
 * Xamarin.Forms page that runs a calibration: it builds a view model from a calibration parameter
 * and a sensor, binds to it, and pops itself off the navigation stack when the view model raises
 * CloseView.
 */
using VelvoLio.Common;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Localization;
using VelvoLio.Models.ResponseModels;
using VelvoLio.Shared.ViewModels.Misc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DoCalibrationView : ContentPage
    {
        #region Private Variables.

        private DoCalibrationViewModel viewModel;

        #endregion

        /// <summary>
        /// Initiates instance of DoCalibrationView
        /// </summary>
        public DoCalibrationView(DOCalibParam calibParam, AddressDataParamListModel sensor)
        {
            InitializeComponent();

            // Raises the busy flag on the shared LiveDataController instance before the view model
            // is built.
            LiveDataController.Instance.IsBusy = true;

            viewModel = new DoCalibrationViewModel(calibParam, sensor);
            // Subscribing here lets the view model close this page through ViewModel_CloseView.
            viewModel.CloseView += ViewModel_CloseView;

            BindingContext = viewModel;
        }

        #region Overriden Functions.


        /// <summary>
        /// Called when the view is dismissed.
        /// </summary>
        protected override void OnDisappearing()
        {
            if (viewModel != null)
            {
                // These two flags are set whenever the page leaves the screen, including back
                // navigation that bypasses CloseView, so the view model stops treating calibration
                // as active.
                viewModel.ApplyCalibPointClicked = true;
                viewModel.IsCalibraionActive = false;
            }

            base.OnDisappearing();
        }

        #endregion

        #region Private Functions.

        /// <summary>
        /// Asynchronous method .
        /// called form ViewMode when view need to cloase.
        /// </summary>
        private async void ViewModel_CloseView()
        {
            // The handler is async void to match the CloseView event, and removes this page from
            // the top of the navigation stack.
            await Navigation.PopAsync();
        }

        #endregion
    }
}
