/*
 * Sign-in screen code-behind that binds a sign-in view model, replaces the app's root page with
 * sign-up on tap, and after a successful sign-in stores the user id and opens a Bluetooth
 * connection page.
 */
using VelvoLio.Shared.Behaviors;
using VelvoLio.Shared.ViewModels.Login;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared.Pages.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignInPage : ContentPage
    {
        SignInViewModel vm;
        public SignInPage()
        {
            InitializeComponent();
            // vm holds the same instance, so the handlers below act on the object the bindings
            // read.
            this.BindingContext = vm = new SignInViewModel();
        }

        void SignUp_Tapped(object sender, System.EventArgs e)
        {
            //Navigate to Sign Up Page
            Application.Current.MainPage = new NavigationPage(new SignUpPage());
        }

        void SignIn_Clicked(object sender, System.EventArgs e)
        {

            // The user id is saved and navigation happens only when the command returns true.
            if (vm.ExecuteSignInButtonCommand())
            {
                Xamarin.Essentials.Preferences.Set("LoggedinUserName", vm.UserDetail.UserId);
                vm.PushPageToMasterDetail(new BluetoothConnectionPage(false));
            }
        }

        void SigInDropDown_Tapped(object sender, System.EventArgs e)
        {
            vm.SignInDropdownCommand.Execute(null);
        }
    }
}
