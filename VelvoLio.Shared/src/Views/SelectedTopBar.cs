using System;
using Xamarin.Forms;

namespace VelvoLio.Shared.Views
{
    /// <summary>
    /// Bar shown in selection mode: the selected count and the View, Transfer and Delete actions.
    /// </summary>
    public class SelectedTopBar : ContentView
    {
        public static readonly BindableProperty SelectedCountProperty = BindableProperty.Create(nameof(SelectedCount), typeof(int), typeof(SelectedTopBar), 0, BindingMode.TwoWay);
        public static readonly BindableProperty ViewIconVisibleProperty = BindableProperty.Create(nameof(ViewIconVisible), typeof(bool), typeof(SelectedTopBar), true);
        public static readonly BindableProperty DeleteIconVisibleProperty = BindableProperty.Create(nameof(DeleteIconVisible), typeof(bool), typeof(SelectedTopBar), true);

        public event EventHandler ViewEvent;
        public event EventHandler TransferEvent;
        public event EventHandler DeleteEvent;

        public SelectedTopBar()
        {
            var count = new Label { TextColor = Color.White, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.StartAndExpand };
            count.SetBinding(Label.TextProperty, new Binding(nameof(SelectedCount), source: this, stringFormat: "{0} Selected"));
            var view = CreateButton("View", () => ViewEvent?.Invoke(this, EventArgs.Empty));
            view.SetBinding(IsVisibleProperty, new Binding(nameof(ViewIconVisible), source: this));
            var transfer = CreateButton("Transfer", () => TransferEvent?.Invoke(this, EventArgs.Empty));
            var delete = CreateButton("Delete", () => DeleteEvent?.Invoke(this, EventArgs.Empty));
            delete.SetBinding(IsVisibleProperty, new Binding(nameof(DeleteIconVisible), source: this));
            var bar = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(20, 5), Children = { count, view, transfer, delete } };
            bar.SetDynamicResource(BackgroundColorProperty, "PrimaryColor");
            Content = bar;
        }

        public int SelectedCount
        {
            get => (int)GetValue(SelectedCountProperty);
            set => SetValue(SelectedCountProperty, value);
        }

        public bool ViewIconVisible
        {
            get => (bool)GetValue(ViewIconVisibleProperty);
            set => SetValue(ViewIconVisibleProperty, value);
        }

        public bool DeleteIconVisible
        {
            get => (bool)GetValue(DeleteIconVisibleProperty);
            set => SetValue(DeleteIconVisibleProperty, value);
        }

        private static Button CreateButton(string text, Action onClicked)
        {
            var button = new Button { Text = text, TextColor = Color.White, BackgroundColor = Color.Transparent };
            button.Clicked += (sender, e) => onClicked();
            return button;
        }
    }
}
