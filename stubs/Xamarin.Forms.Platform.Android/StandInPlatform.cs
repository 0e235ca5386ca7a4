// Stand-in for the part of the Android renderer that the app's code depends on (nothing is drawn): the pages shown
// are printed and get Appearing/Disappearing (main page, navigation, modals, flyout detail, tabs), pages are
// platform-enabled so that alerts and action sheets are sent, and those are printed and answered (StandInHost).
// Each element of a page shown gets an Android view (a list's rows as the list makes them, all of them, as nothing
// has a size) and the effects it carries are attached to that view.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.OS;
using Android.Views;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal static class StandInPlatform
    {
        private static readonly object subscriber = new object();
        private static readonly Handler handler = new Handler(Looper.MainLooper);
        private static readonly HashSet<Page> visible = new HashSet<Page>();
        private static readonly ConditionalWeakTable<Element, ViewGroup> views = new ConditionalWeakTable<Element, ViewGroup>();
        private static bool answering;

        /// <summary>LoadApplication: the app starts (OnStart) and its main page is shown, on the main loop.</summary>
        internal static void Start(Application application)
        {
            bool started = false;
            application.PropertyChanging += (s, e) =>
            {
                if (started && e.PropertyName == nameof(Application.MainPage))
                {
                    Hide(application.MainPage);
                }
            };
            application.PropertyChanged += (s, e) =>
            {
                if (started && e.PropertyName == nameof(Application.MainPage))
                {
                    ShowMainPage(application);
                }
            };
            application.ModalPushed += (s, e) =>
            {
                StandInHost.Print("modal: " + Name(e.Modal));
                var stack = application.NavigationProxy.ModalStack;
                Hide(stack.Count > 1 ? stack[stack.Count - 2] : application.MainPage);
                Show(e.Modal);
            };
            application.ModalPopped += (s, e) =>
            {
                StandInHost.Print("modal pop: " + Name(e.Modal));
                Hide(e.Modal);
                var stack = application.NavigationProxy.ModalStack;
                Show(stack.Count > 0 ? stack[stack.Count - 1] : application.MainPage);
            };
            if (!answering)
            {
                answering = true;
                MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, args) => Answer(args));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, args) => Answer(args));
            }
            handler.Post(() =>
            {
                application.SendStart();
                started = true;
                ShowMainPage(application);
            });
        }

        private static void ShowMainPage(Application application)
        {
            if (application.MainPage != null)
            {
                StandInHost.Print("page: " + Name(application.MainPage));
                Show(application.MainPage);
            }
        }

        /// <summary>What the user sees of a page: a container is named by the page it shows.</summary>
        private static string Name(Page page)
        {
            switch (page)
            {
                case NavigationPage navigation:
                    return Name(navigation.CurrentPage);
                case FlyoutPage flyout:
                    return flyout.GetType().Name + " > " + Name(flyout.Detail);
                case MultiPage<Page> tabs:
                    return tabs.GetType().Name + " > " + Name(tabs.CurrentPage);
                default:
                    return page?.GetType().Name;
            }
        }

        /// <summary>A page is shown: it appears (a navigation or tabbed page passes it on to its current page).</summary>
        private static void Show(Page page)
        {
            if (page == null)
            {
                return;
            }
            Enable(page);
            page.SendAppearing();
            if (page is FlyoutPage flyout)
            {
                Show(flyout.Flyout);
                Show(flyout.Detail);
            }
        }

        private static void Hide(Page page)
        {
            if (page == null)
            {
                return;
            }
            page.SendDisappearing();
            if (page is FlyoutPage flyout)
            {
                Hide(flyout.Flyout);
                Hide(flyout.Detail);
            }
        }

        /// <summary>The Android view of an element of a page shown, or null.</summary>
        internal static global::Android.Views.View ViewOf(Element element)
        {
            return views.TryGetValue(element, out var view) ? view : null;
        }

        /// <summary>Gives the element and the elements in it, not counting pages, their Android views; a list makes
        /// its rows, and makes them again when its items change.</summary>
        private static void Render(Element element)
        {
            if (!views.TryGetValue(element, out _))
            {
                var view = new ViewGroup();
                views.Add(element, view);
                element.EffectControlProvider = new EffectControlProvider(view);
                if (element is ListView list)
                {
                    ((INotifyCollectionChanged)list.TemplatedItems).CollectionChanged += (s, e) => handler.Post(() => MakeRows(list, view));
                    MakeRows(list, view);
                }
            }
            foreach (var child in ((IElementController)element).LogicalChildren.Where(child => !(child is Page)))
            {
                Render(child);
            }
        }

        /// <summary>A list's Android view holds a row for each of its items, as its adapter makes the rows on screen;
        /// a row's view is that of its cell's content.</summary>
        private static void MakeRows(ListView list, ViewGroup view)
        {
            view.RemoveAllViews();
            foreach (var cell in list.TemplatedItems.ToList())
            {
                Render(cell);
                view.AddView(ViewOf((cell as ViewCell)?.View ?? (Element)cell));
            }
        }

        /// <summary>Marks a page and the pages in it as rendered (their elements get their Android views on the main
        /// loop), and follows their navigation.</summary>
        private static void Enable(Page page)
        {
            handler.Post(() => Render(page));
            if (!page.IsPlatformEnabled)
            {
                page.IsPlatformEnabled = true;
                page.Appearing += (s, e) => visible.Add(page);
                page.Disappearing += (s, e) => visible.Remove(page);
                page.PropertyChanging += OnChanging;
                page.PropertyChanged += OnChanged;
                if (page is NavigationPage navigation)
                {
                    navigation.Pushed += OnPushed;
                    navigation.Popped += OnPopped;
                }
            }
            foreach (var child in ((IElementController)page).LogicalChildren.OfType<Page>())
            {
                Enable(child);
            }
        }

        private static void OnPushed(object sender, NavigationEventArgs e)
        {
            var navigation = (NavigationPage)sender;
            StandInHost.Print("push: " + Name(e.Page));
            Enable(e.Page);
            if (visible.Contains(navigation))
            {
                var stack = navigation.Navigation.NavigationStack;
                Hide(stack.Count > 1 ? stack[stack.Count - 2] : null);
                Show(e.Page);
            }
        }

        private static void OnPopped(object sender, NavigationEventArgs e)
        {
            var navigation = (NavigationPage)sender;
            StandInHost.Print("pop: " + Name(e.Page));
            Hide(e.Page);
            if (visible.Contains(navigation))
            {
                Show(navigation.CurrentPage);
            }
        }

        /// <summary>A flyout page's Detail or a tabbed page's CurrentPage is about to be swapped.</summary>
        private static void OnChanging(object sender, PropertyChangingEventArgs e)
        {
            if (sender is FlyoutPage flyout && e.PropertyName == nameof(FlyoutPage.Detail))
            {
                Hide(flyout.Detail);
            }
            if (sender is MultiPage<Page> tabs && e.PropertyName == nameof(MultiPage<Page>.CurrentPage))
            {
                Hide(tabs.CurrentPage);
            }
        }

        private static void OnChanged(object sender, PropertyChangedEventArgs e)
        {
            Page shown = null;
            if (sender is FlyoutPage flyout && e.PropertyName == nameof(FlyoutPage.Detail))
            {
                shown = flyout.Detail;
                StandInHost.Print("detail: " + Name(shown));
            }
            if (sender is MultiPage<Page> tabs && e.PropertyName == nameof(MultiPage<Page>.CurrentPage))
            {
                shown = tabs.CurrentPage;
                StandInHost.Print("tab: " + Name(shown));
            }
            if (shown != null)
            {
                Enable(shown);
                if (visible.Contains((Page)sender))
                {
                    Show(shown);
                }
            }
        }

        /// <summary>Hands a platform effect the Android view of its element, as a renderer does.</summary>
        private sealed class EffectControlProvider : IEffectControlProvider
        {
            private readonly ViewGroup view;

            internal EffectControlProvider(ViewGroup view)
            {
                this.view = view;
            }

            public void RegisterEffect(Effect effect)
            {
                (effect as PlatformEffect)?.SetContainer(view);
            }
        }

        /// <summary>The dialog is printed when shown; the user's answer comes later, on the main loop.</summary>
        private static void Answer(AlertArguments args)
        {
            bool accept = StandInHost.AlertAnswer(args.Title, args.Message, args.Accept, args.Cancel) && args.Accept != null;
            StandInHost.Print("alert: " + args.Title + " | " + args.Message + " -> " + (accept ? args.Accept : args.Cancel));
            handler.Post(() => args.SetResult(accept));
        }

        private static void Answer(ActionSheetArguments args)
        {
            var buttons = args.Buttons?.ToArray() ?? new string[0];
            var answer = StandInHost.ActionSheetAnswer(args.Title, args.Cancel, args.Destruction, buttons);
            StandInHost.Print("action sheet: " + args.Title + " [" + string.Join(", ", buttons) + "] -> " + answer);
            handler.Post(() => args.SetResult(answer));
        }
    }
}
