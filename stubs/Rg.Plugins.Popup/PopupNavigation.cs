// Stand-in for Rg.Plugins.Popup's PopupNavigation: the stack of open popups, changed on the main thread.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        private static PopupNavigation instance;

        private readonly List<PopupPage> popupStack = new List<PopupPage>();

        public static PopupNavigation Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PopupNavigation();
                }
                return instance;
            }
        }

        /// <summary>The open popups, bottom first (a copy, so other threads may read it).</summary>
        public IReadOnlyList<PopupPage> PopupStack
        {
            get { return popupStack.ToArray(); }
        }

        /// <summary>Shows the popup over the app; it joins the app so its bindings and resources resolve.</summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            return OnMainThread(() =>
            {
                popupStack.Add(page);
                page.Parent = Application.Current;
                StandInHost.Print("popup: " + page.GetType().Name);
                ((IPageController)page).SendAppearing();
            });
        }

        /// <summary>Closes the topmost popup.</summary>
        public Task PopAsync(bool animate = true)
        {
            return OnMainThread(() =>
            {
                if (popupStack.Count == 0)
                {
                    throw new InvalidOperationException("No popup is open.");
                }
                var page = popupStack[popupStack.Count - 1];
                popupStack.RemoveAt(popupStack.Count - 1);
                ((IPageController)page).SendDisappearing();
                page.Parent = null;
                StandInHost.Print("popup closed: " + page.GetType().Name);
            });
        }

        /// <summary>On the main thread the popup opens or closes at once, as a tap's handler sees it on a phone;
        /// from another thread it is done on the main thread.</summary>
        private static Task OnMainThread(Action action)
        {
            if (Device.IsInvokeRequired)
            {
                return Device.InvokeOnMainThreadAsync(action);
            }
            try
            {
                action();
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }
    }
}
