using System;
using Xamarin.Forms;

namespace VelvoLio.Shared.Views
{
    /// <summary>
    /// Base of the list cells: text lines beside a check box shown in selection mode.
    /// CheckChanged is raised whenever IsSelected changes, whoever changed it (the user's tick, a
    /// long press, select all), on the main loop after the change, so that the page recounts the
    /// selection once the command that changed it has finished.
    /// </summary>
    public abstract class SelectableCellView : ContentView
    {
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(SelectableCellView), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SelectableCellView)b).ShowSelection((bool)n));

        public static readonly BindableProperty IsCheckVisibleProperty = BindableProperty.Create(nameof(IsCheckVisible), typeof(bool), typeof(SelectableCellView), false);

        private readonly CheckBox checkBox = new CheckBox { VerticalOptions = LayoutOptions.Center };
        private bool isShowingSelection;

        protected readonly StackLayout Lines = new StackLayout { Spacing = 0, HorizontalOptions = LayoutOptions.FillAndExpand };

        public event EventHandler CheckChanged;

        protected SelectableCellView()
        {
            checkBox.SetBinding(IsVisibleProperty, new Binding(nameof(IsCheckVisible), source: this));
            checkBox.CheckedChanged += (sender, e) =>
            {
                if (isShowingSelection)
                {
                    return;
                }
                IsSelected = e.Value;
            };
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { Lines, checkBox } };
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public bool IsCheckVisible
        {
            get => (bool)GetValue(IsCheckVisibleProperty);
            set => SetValue(IsCheckVisibleProperty, value);
        }

        protected static BindableProperty CreateText(string name, Type owner)
        {
            return BindableProperty.Create(name, typeof(string), owner, string.Empty);
        }

        /// <summary>
        /// Adds a line showing the named text property (through the converter when one is given),
        /// prefixed by a caption when one is given.
        /// </summary>
        protected Label AddLine(string propertyName, string caption = null, IValueConverter converter = null)
        {
            var label = new Label();
            label.SetDynamicResource(StyleProperty, "BaseLabelStyle");
            label.SetBinding(Label.TextProperty, new Binding(propertyName, converter: converter, source: this, stringFormat: caption == null ? null : caption + ": {0}"));
            Lines.Children.Add(label);
            return label;
        }

        private void ShowSelection(bool isSelected)
        {
            isShowingSelection = true;
            checkBox.IsChecked = isSelected;
            isShowingSelection = false;
            Device.BeginInvokeOnMainThread(() => CheckChanged?.Invoke(this, EventArgs.Empty));
        }
    }
}
