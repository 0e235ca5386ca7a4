using System;
using Xamarin.Forms;

namespace VelvoLio.Shared.Views
{
    /// <summary>
    /// A title with a switch beside it. Toggled is raised after IsToggled has changed, so a
    /// two-way binding on IsToggled already holds the new value.
    /// </summary>
    public class SwitchTextControl : ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(SwitchTextControl), string.Empty);
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(SwitchTextControl), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SwitchTextControl)b).Toggled?.Invoke(b, new ToggledEventArgs((bool)n)));

        public event EventHandler<ToggledEventArgs> Toggled;

        public SwitchTextControl()
        {
            var title = new Label { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.StartAndExpand };
            title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            title.SetDynamicResource(StyleProperty, "BaseLabelStyle");
            var toggle = new Switch();
            toggle.SetBinding(Switch.IsToggledProperty, new Binding(nameof(IsToggled), BindingMode.TwoWay, source: this));
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { title, toggle } };
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public bool IsToggled
        {
            get => (bool)GetValue(IsToggledProperty);
            set => SetValue(IsToggledProperty, value);
        }
    }
}
