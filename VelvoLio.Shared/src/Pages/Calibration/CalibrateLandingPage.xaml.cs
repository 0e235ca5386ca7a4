/*
 * Calibration landing page where tapping a list item opens a detail page built around that item,
 * with a loading flag raised during navigation.
 */
using VelvoLio.CalibrationInterface;
using VelvoLio.Shared.ViewModels.Calibration;
using VelvoLio.Shared.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.StyleSheets;
using Xamarin.Forms.Xaml;
namespace VelvoLio.Shared.Pages.Calibration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalibrateLandingPage : BasePage
    {
        public CalibrateLandingPage()
        {
            InitializeComponent();
        }

        async void Parameter_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The flag is raised before the detail page is built and cleared only after PushAsync
            // completes.
            this.viewModel.IsLoading = true;
            CalibrateParameterDetailPage calibrateParameterDetailPage = new CalibrateParameterDetailPage();
            // The as cast gives null when the tapped item is not an IDeviceDetail.
            calibrateParameterDetailPage.BindingContext = new CalibrateParameterDetailPageViewModel(e.Item as IDeviceDetail);
            await Navigation.PushAsync(calibrateParameterDetailPage);
            this.viewModel.IsLoading = false;
        }
    }
}
