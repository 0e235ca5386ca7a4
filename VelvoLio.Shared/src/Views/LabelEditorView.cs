using Xamarin.Forms;

namespace VelvoLio.Shared.Views
{
    /// <summary>
    /// Titled multi-line editor.
    /// </summary>
    public class LabelEditorView : LabelInputView
    {
        public static readonly BindableProperty EditorTextProperty = BindableProperty.Create(nameof(EditorText), typeof(string), typeof(LabelEditorView), string.Empty, BindingMode.TwoWay);

        public LabelEditorView()
            : base(new Editor { AutoSize = EditorAutoSizeOption.TextChanges }, EditorTextProperty)
        {
        }

        public string EditorText
        {
            get => (string)GetValue(EditorTextProperty);
            set => SetValue(EditorTextProperty, value);
        }
    }
}
