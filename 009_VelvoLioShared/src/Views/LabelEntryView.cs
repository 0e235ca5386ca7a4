using Xamarin.Forms;

namespace VelvoLio.Shared.Views
{
    /// <summary>
    /// Titled entry. MaxLength is text, as the XAML and the code-built pages both set it; text
    /// that is not a number leaves the length unlimited.
    /// </summary>
    public class LabelEntryView : Frame
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(LabelEntryView), string.Empty);
        public static readonly BindableProperty EntryTextProperty = BindableProperty.Create(nameof(EntryText), typeof(string), typeof(LabelEntryView), string.Empty, BindingMode.TwoWay);
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(LabelEntryView), string.Empty);
        public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create(nameof(MaxLength), typeof(string), typeof(LabelEntryView), string.Empty,
            propertyChanged: (b, o, n) => ((LabelEntryView)b).entry.MaxLength = int.TryParse((string)n, out int length) ? length : int.MaxValue);
        public static readonly BindableProperty RightImageProperty = BindableProperty.Create(nameof(RightImage), typeof(string), typeof(LabelEntryView), string.Empty);

        private readonly Entry entry = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand };

        public LabelEntryView()
        {
            Padding = 5;
            CornerRadius = 3;
            SetDynamicResource(BackgroundColorProperty, "FilledColor");
            var title = new Label();
            title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            title.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            entry.SetBinding(Entry.TextProperty, new Binding(nameof(EntryText), BindingMode.TwoWay, source: this));
            entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(Placeholder), source: this));
            var image = new Image();
            image.SetBinding(Image.SourceProperty, new Binding(nameof(RightImage), source: this));
            Content = new StackLayout
            {
                Spacing = 0,
                Children = { title, new StackLayout { Orientation = StackOrientation.Horizontal, Children = { entry, image } } }
            };
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string EntryText
        {
            get => (string)GetValue(EntryTextProperty);
            set => SetValue(EntryTextProperty, value);
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public string MaxLength
        {
            get => (string)GetValue(MaxLengthProperty);
            set => SetValue(MaxLengthProperty, value);
        }

        public string RightImage
        {
            get => (string)GetValue(RightImageProperty);
            set => SetValue(RightImageProperty, value);
        }
    }
}
