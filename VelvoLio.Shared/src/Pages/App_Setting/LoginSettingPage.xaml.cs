/*
 * Forwards a button click and a switch toggle on a settings page to its view model, which runs the
 * add-user command and updates the login permission.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VelvoLio.Shared.ViewModels.App_Setting;

namespace VelvoLio.Shared.Pages.App_Setting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginSettingPage : ContentPage
    {
        public LoginSettingPage()
        {
            InitializeComponent();
        }

        void AddUser_Clicked(object sender, EventArgs e)
        {
            viewModel.AddUserCommand.Execute(null);
        }

        void RequireUserLogin_Toggled(object sender, ToggledEventArgs e)
        {
            // The new toggle value in e is not passed on, because this call takes no arguments.
            viewModel.UpdateUserLoginPermission();
        }
    }
}
