using Xamarin.Forms;

namespace VelvoLio.Shared.Views
{
    /// <summary>
    /// Base of the titled inputs (LabelEntryView, LabelEditorView): a title above the input in a
    /// filled frame. MaxLength is text, as the XAML and the code-built pages both set it; text that
    /// is not a number leaves the length unlimited.
    /// </summary>
    public abstract class LabelInputView : Frame
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(LabelInputView), string.Empty);
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(LabelInputView), string.Empty);
        public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create(nameof(MaxLength), typeof(string), typeof(LabelInputView), string.Empty,
            propertyChanged: (b, o, n) => ((LabelInputView)b).input.MaxLength = int.TryParse((string)n, out int length) ? length : int.MaxValue);

        private readonly InputView input;

        /// <summary>
        /// The input's text is bound two-way to the subclass's text property; inputRow is what
        /// stands under the title (the input itself when null).
        /// </summary>
        protected LabelInputView(InputView input, BindableProperty textProperty, View inputRow = null)
        {
            this.input = input;
            Padding = 5;
            CornerRadius = 3;
            SetDynamicResource(BackgroundColorProperty, "FilledColor");
            var title = new Label();
            title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            title.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            input.SetBinding(InputView.TextProperty, new Binding(textProperty.PropertyName, BindingMode.TwoWay, source: this));
            input.SetBinding(InputView.PlaceholderProperty, new Binding(nameof(Placeholder), source: this));
            Content = new StackLayout { Spacing = 0, Children = { title, inputRow ?? input } };
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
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
    }
}
