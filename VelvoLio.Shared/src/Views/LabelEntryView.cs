using Xamarin.Forms;

namespace VelvoLio.Shared.Views
{
    /// <summary>
    /// Titled entry, with an image to the right of it.
    /// </summary>
    public class LabelEntryView : LabelInputView
    {
        public static readonly BindableProperty EntryTextProperty = BindableProperty.Create(nameof(EntryText), typeof(string), typeof(LabelEntryView), string.Empty, BindingMode.TwoWay);
        public static readonly BindableProperty RightImageProperty = BindableProperty.Create(nameof(RightImage), typeof(string), typeof(LabelEntryView), string.Empty);

        public LabelEntryView()
            : this(new Entry { HorizontalOptions = LayoutOptions.FillAndExpand }, new Image())
        {
        }

        private LabelEntryView(Entry entry, Image image)
            : base(entry, EntryTextProperty, new StackLayout { Orientation = StackOrientation.Horizontal, Children = { entry, image } })
        {
            image.SetBinding(Image.SourceProperty, new Binding(nameof(RightImage), source: this));
        }

        public string EntryText
        {
            get => (string)GetValue(EntryTextProperty);
            set => SetValue(EntryTextProperty, value);
        }

        public string RightImage
        {
            get => (string)GetValue(RightImageProperty);
            set => SetValue(RightImageProperty, value);
        }
    }
}
