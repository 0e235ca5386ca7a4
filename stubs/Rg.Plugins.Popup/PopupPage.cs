// Stand-in for Rg.Plugins.Popup's PopupPage: a content page shown over the app's pages.
using Rg.Plugins.Popup.Animations;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty BackgroundInputTransparentProperty =
            BindableProperty.Create(nameof(BackgroundInputTransparent), typeof(bool), typeof(PopupPage), false);

        public bool BackgroundInputTransparent
        {
            get { return (bool)GetValue(BackgroundInputTransparentProperty); }
            set { SetValue(BackgroundInputTransparentProperty, value); }
        }

        public IPopupAnimation Animation { get; set; }

        /// <summary>A tap outside the popup closes it unless this returns false.</summary>
        protected virtual bool OnBackgroundClicked()
        {
            return true;
        }
    }
}
