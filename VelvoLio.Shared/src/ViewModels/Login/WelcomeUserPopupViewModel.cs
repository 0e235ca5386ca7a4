using System.Windows.Input;
using VelvoLio.Shared.Pages.App_Setting;
using VelvoLio.Shared.Pages.Login;
using Xamarin.Forms;

namespace VelvoLio.Shared.ViewModels.Login
{
    /// <summary>
    /// Welcome popup after sign-up; each button closes the popup and opens its page.
    /// </summary>
    public class WelcomeUserPopupViewModel : VMBase
    {
        public string UserName { get; private set; }

        public ICommand SetPreferenceButtonCommand { get; private set; }
        public ICommand SkipNowButtonCommand { get; private set; }

        public WelcomeUserPopupViewModel(string userName)
        {
            UserName = userName;
            SetPreferenceButtonCommand = new Command(async () =>
            {
                await PopPopupPage();
                PushPageToMasterDetail(new AppSettingTabbedPage());
            });
            SkipNowButtonCommand = new Command(async () =>
            {
                await PopPopupPage();
                PushPageToMasterDetail(new OfflinePage());
            });
        }
    }
}
