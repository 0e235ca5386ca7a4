/*
 * A bindable check-box view whose Checked state, captions, font, colour and integer Tag can be set
 * or bound from XAML. Changes made through the Checked setter raise CheckedChanged, and changes
 * that arrive through a binding are sent back into that setter by the property-changed callback.
 * Text picks the caption for the current state and falls back to DefaultText.
 */
using Xamarin.Forms;

namespace VelvoLio.Shared.CustomControls
{
    public class CustomCheckBox : View
    {
        /// <summary>
        /// Two-way by default, so a user toggle flows back to the bound source;
        /// OnCheckedPropertyChanged runs after each change of the stored value.
        /// </summary>
        public static readonly BindableProperty CheckedProperty =
            BindableProperty.Create<CustomCheckBox, bool>(p => p.Checked, false, BindingMode.TwoWay, null, OnCheckedPropertyChanged);

        public static readonly BindableProperty CheckedTextProperty =
            BindableProperty.Create<CustomCheckBox, string>(p => p.CheckedText, string.Empty, BindingMode.TwoWay);

        public static readonly BindableProperty UncheckedTextProperty =
            BindableProperty.Create<CustomCheckBox, string>(p => p.UncheckedText, string.Empty, BindingMode.OneWay);

        public static readonly BindableProperty DefaultTextProperty =
            BindableProperty.Create<CustomCheckBox, string>(p => p.Text, string.Empty, BindingMode.OneWay);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create<CustomCheckBox, Color>(p => p.TextColor, Color.Default, BindingMode.OneWay);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create<CustomCheckBox, double>(p => p.FontSize, -1, BindingMode.OneWay);

        public static readonly BindableProperty FontNameProperty =
            BindableProperty.Create<CustomCheckBox, string>(p => p.FontName, string.Empty, BindingMode.OneWay);

        /// <summary>
        /// Two-way integer with a default of 0, stored on the view for the caller; nothing in this
        /// class reads it.
        /// </summary>
        public static readonly BindableProperty TagProperty =
            BindableProperty.Create<CustomCheckBox, int>(p => p.Tag, 0, BindingMode.TwoWay);

        public bool Checked
        {
            get { return (bool)GetValue(CheckedProperty); }
            set
            {
                // The equality check ends the round trip. SetValue fires OnCheckedPropertyChanged,
                // which calls this setter again with the same value, and this test then blocks a
                // second SetValue and a second event.
                if (Checked != value)
                {
                    SetValue(CheckedProperty, value);
                    if (CheckedChanged != null)
                    {
                        // Handlers receive the new state as the event argument.
                        CheckedChanged(this, value);
                    }
                }
            }
        }

        public string CheckedText
        {
            get { return (string)GetValue(CheckedTextProperty); }
            set
            {
                SetValue(CheckedTextProperty, value);
            }
        }


        public int Tag
        {
            get { return (int)GetValue(TagProperty); }
            set
            {
                SetValue(TagProperty, value);
            }
        }

        public string UncheckedText
        {
            get { return (string)GetValue(UncheckedTextProperty); }
            set
            {
                SetValue(UncheckedTextProperty, value);
            }
        }

        public string DefaultText
        {
            get { return (string)GetValue(DefaultTextProperty); }
            set
            {
                SetValue(DefaultTextProperty, value);
            }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set
            {
                SetValue(TextColorProperty, value);
            }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set
            {
                SetValue(FontSizeProperty, value);
            }
        }

        public string FontName
        {
            get { return (string)GetValue(FontNameProperty); }
            set
            {
                SetValue(FontNameProperty, value);
            }
        }

        /// <summary>
        /// Read-only caption for the current state, recomputed on every read; a null or empty state
        /// text falls back to DefaultText. For example, Checked true, CheckedText "" and
        /// DefaultText "Agree" gives "Agree".
        /// </summary>
        public string Text
        {
            get
            {
                if (Checked)
                {
                    return !string.IsNullOrEmpty(CheckedText) ? CheckedText : DefaultText;
                }
                else
                {
                    return !string.IsNullOrEmpty(UncheckedText) ? UncheckedText : DefaultText;
                }
            }
        }

        public event System.EventHandler<bool> CheckedChanged;

        /// <summary>
        /// Static callback for CheckedProperty; it forwards the new value to the instance Checked
        /// setter, so bound and direct changes run through the same code.
        /// </summary>
        private static void OnCheckedPropertyChanged(BindableObject bindable, bool oldvalue, bool newvalue)
        {
            CustomCheckBox checkbox = (CustomCheckBox)bindable;
            checkbox.Checked = newvalue;
        }
    }
}
