/*
 * Drives the sign-up screen: a click runs the view model's sign-up command and shows its message.
 * On success the user id is saved, then the first launch of this build asks about auto-connecting
 * to the last instrument, while later launches go straight to the offline page. Tapping sign-in
 * swaps the main page.
 */
using System;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VelvoLio.Controller.Functionality;
using Rg.Plugins.Popup.Extensions;

namespace VelvoLio.Shared.Pages.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUpPage : ContentPage
    {
        ViewModels.Login.SignUpViewModel vm;

        public SignUpPage()
        {
            InitializeComponent();
            BindingContext = vm = new ViewModels.Login.SignUpViewModel();
        }

        private async void SignUp_Clicked(object sender, EventArgs e)
        {
            bool isUserAdded = vm.ExecuteSignUpButtonCommand(out string result);

            // The message is shown whether or not sign-up succeeded, and navigation waits until it
            // is dismissed.
            await DisplayAlert("Alert", result, "OK");
            if (isUserAdded)
            {
                Preferences.Set("LoggedinUserName", vm.UserDetail.UserId);

                if (VersionTracking.IsFirstLaunchForCurrentBuild == true)
                {
                    UIMessageController.DisplayAlert("Connect to Last Instrument","Upon start-up, Bralevo will automatically scan and connect to the last connected instrument","Yes", "No", UserSelectHandler);

                }
                else
                {
                    vm.PushPageToMasterDetail(new OfflinePage());
                }
            }
            
           
        }

        /// <summary>
        /// Callback for the auto-connect prompt; the answer is stored before choosing the Bluetooth
        /// page (yes) or the welcome popup (no).
        /// </summary>
        void UserSelectHandler(bool result)
        {
            Preferences.Set("BluetoothAutoConnect", result);

            if (result == false)
            {
                Navigation.PushPopupAsync(new WelcomeUserPopupPage(vm.UserDetail.UserId));
            }
            else
            {
                vm.PushPageToMasterDetail(new BluetoothConnectionPage(false));
            }
        }


        private void SignIn_Tapped(object sender, EventArgs e)
        {
            // Change MainPage to Login Page
            Application.Current.MainPage = new NavigationPage(new SignInPage());
        }
    }
}
