using Xamarin.Forms;

namespace VelvoLio.Shared.Views
{
    /// <summary>
    /// Titled multi-line editor; MaxLength is text, as in LabelEntryView.
    /// </summary>
    public class LabelEditorView : Frame
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(LabelEditorView), string.Empty);
        public static readonly BindableProperty EditorTextProperty = BindableProperty.Create(nameof(EditorText), typeof(string), typeof(LabelEditorView), string.Empty, BindingMode.TwoWay);
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(LabelEditorView), string.Empty);
        public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create(nameof(MaxLength), typeof(string), typeof(LabelEditorView), string.Empty,
            propertyChanged: (b, o, n) => ((LabelEditorView)b).editor.MaxLength = int.TryParse((string)n, out int length) ? length : int.MaxValue);

        private readonly Editor editor = new Editor { AutoSize = EditorAutoSizeOption.TextChanges };

        public LabelEditorView()
        {
            Padding = 5;
            CornerRadius = 3;
            SetDynamicResource(BackgroundColorProperty, "FilledColor");
            var title = new Label();
            title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            title.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            editor.SetBinding(Editor.TextProperty, new Binding(nameof(EditorText), BindingMode.TwoWay, source: this));
            editor.SetBinding(Editor.PlaceholderProperty, new Binding(nameof(Placeholder), source: this));
            Content = new StackLayout { Spacing = 0, Children = { title, editor } };
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string EditorText
        {
            get => (string)GetValue(EditorTextProperty);
            set => SetValue(EditorTextProperty, value);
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
