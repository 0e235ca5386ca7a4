/*
 * Shows a modal loading popup with a bound message and, when a cancel action is given, a cancel
 * button that runs it. The page is its own binding context, so setting Message or CancelText
 * raises change notifications that refresh the layout. Neither the back button nor a tap outside
 * closes it.
 */
using System;
using Rg.Plugins.Popup.Pages;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoaderPage : PopupPage
    {
        private string _message = "";
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
                OnPropertyChanged(nameof(Message));
            }
        }
        private string _cancelText;
        public string CancelText
        {
            get
            {
                return _cancelText;
            }
            set
            {
                _cancelText = value;
                OnPropertyChanged(nameof(CancelText));
            }
        }
        Action _cancelAction;
        public LoaderPage(string message = "", string cancelText = "", Action cancelAction = null)
        {
            InitializeComponent();
            // Set before the properties are assigned so their change notifications reach the
            // bindings.
            BindingContext = this;
            Message = message;
            CancelText = cancelText;
            _cancelAction = cancelAction;

            // The button appears only when an action is supplied; cancel text alone does not show
            // it.
            cancelBtn.IsVisible = cancelAction != null;
        }

        private void CancelClicked(object sender, EventArgs e)
        {
            // The popup is not closed here; the action decides what happens.
            _cancelAction?.Invoke();    
        }

        /// <summary>
        /// Returning true marks the press as handled, so back does not dismiss the loader.
        /// </summary>
        protected override bool OnBackButtonPressed()
            => true;
        /// <summary>
        /// False keeps the popup open when the area outside it is tapped.
        /// </summary>
        protected override bool OnBackgroundClicked()
            => false;
    }
}
