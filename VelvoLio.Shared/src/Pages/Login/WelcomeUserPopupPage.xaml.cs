using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VelvoLio.Shared.ViewModels.Login;
using Rg.Plugins.Popup.Pages;

namespace VelvoLio.Shared.Pages.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomeUserPopupPage : PopupPage
    {
		#region Private Properties
		WelcomeUserPopupViewModel vm;
        #endregion

        #region Constructors
        /// <summary>
        /// UserName is passed to the view model, which shows it under the Welcome heading.
        /// </summary>
        public WelcomeUserPopupPage(string UserName)
        {
            InitializeComponent();
			// The XAML binds the name label and both button commands to this view model, so
			// without it neither button does anything.
			BindingContext = vm = new WelcomeUserPopupViewModel(UserName);
        }
		#endregion

		#region Overrides

		/// <summary>
		/// Prevents the back button popup closing function.
		/// </summary>
		/// <returns></returns>
		protected override bool OnBackButtonPressed()
		{
			// Prevent the popup closing on back button physically pressed

			return true;
		}

		/// <summary>
		/// Prevents the background popup closing function.
		/// </summary>
		/// <returns></returns>
		protected override bool OnBackgroundClicked()
		{
			// Prevent the popup closing on tapping the background

			return false;
		}
		#endregion
	}
}
