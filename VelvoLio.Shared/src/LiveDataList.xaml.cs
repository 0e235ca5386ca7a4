/*
 * Page bound to one LiveDataViewModel built in the constructor, which receives the page's
 * navigation each time the page appears. Back presses cancel the view model's read before popping,
 * and taps push the edit page, focus a picker or show a popup.
 */
namespace VelvoLio.Shared
{
    using System;
    using VelvoLio.Shared.ViewModels.Dashboard;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LiveDataList : ContentPage
    {
        private LiveDataViewModel vmLiveData;

        public LiveDataList()
        {
            this.InitializeComponent();
            this.vmLiveData = new LiveDataViewModel();
            this.imgPopup.GestureRecognizers.Add(new TapGestureRecognizer(this.OnTap));
        }

        private void OnTap(View arg1, object arg2)
        {
            Navigation.PushAsync(new EditLiveDataPage());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reassigned on every appearance, though the view model is always the instance made in
            // the constructor.
            this.vmLiveData.CurrentNavigation = this.Navigation;
            this.BindingContext = this.vmLiveData;
        }

        protected override bool OnBackButtonPressed()
        {
            this.vmLiveData.CancelRead();
            this.Navigation.PopAsync();
            // True marks the press handled, so default back navigation does not run on top of the
            // explicit pop.
            return true;
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            this.pickerPopup.Focus();
        }

        private void SondeType_Tapped(object sender, EventArgs e)
        {
            this.SondeInfromationPopup.IsVisible = true;
        }
    }
}
