/*
 * Wraps a picker and a label in a grid and exposes them as bindable properties. Title and
 * LabelText only copy text into the picker title and the label. ItemsSource rebuilds the picker's
 * entries from each item's ToString text. SelectedItem and the picker's index are kept in step by
 * matching that text: a new SelectedItem moves the index, and a user's pick writes the chosen text
 * back into SelectedItem.
 */
using System;
using System.Collections;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickerTextView : Grid
    {
        public PickerTextView()
        {
            InitializeComponent();

            // The handler is attached here so that picks made by the user reach SelectedItem.
            pkr.SelectedIndexChanged += OnSelectedIndexChanged;
        }

        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(PickerTextView), default(string), BindingMode.OneWay, null, OnLabelTextChanged);
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// A null title is shown as an empty string.
        /// </summary>
        static void OnLabelTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((PickerTextView)bindable).pkr.Title = newValue?.ToString() ?? "";
        }

        public static readonly BindableProperty LabelTextProperty = BindableProperty.Create("LabelText", typeof(string), typeof(PickerTextView), default(string), defaultBindingMode: BindingMode.OneWay, propertyChanged: OnLabelPickerTextChanged);
        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        static void OnLabelPickerTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((PickerTextView)bindable).lbl.Text = newValue?.ToString() ?? "";
        }


        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(PickerTextView), default(IEnumerable), BindingMode.TwoWay, null, OnItemsSourceChanged);
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// The picker holds only strings, so each source item becomes its ToString text, and the
        /// selection is later matched by that text alone.
        /// </summary>
        static void OnItemsSourceChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var page = bindable as PickerTextView;
            // The current selection is read before the entries are cleared so that it can be
            // restored afterwards.
            var selected = page.SelectedItem;
            // The handler is detached while entries are removed and re-added, so index changes
            // caused by the rebuild do not write into SelectedItem.
            page.pkr.SelectedIndexChanged -= page.OnSelectedIndexChanged;
            page.pkr.Items.Clear();

            if (newvalue != null)
            {
                foreach (var item in (IEnumerable)newvalue)
                {
                    page.pkr.Items.Add(item.ToString());
                }
            }

            page.pkr.SelectedIndexChanged += page.OnSelectedIndexChanged;
            // If "Blue" was selected and the new list is "Red", "Blue", the index is restored to
            // 1.
            if (selected != null)
                page.pkr.SelectedIndex = page.pkr.Items.IndexOf(selected.ToString());
        }

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(PickerTextView), default(object), BindingMode.TwoWay, null, OnSelectedItemChanged);
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        static void OnSelectedItemChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var page = bindable as PickerTextView;
            // A null value leaves the picker's index as it was.
            if (newvalue != null)
                page.pkr.SelectedIndex = page.pkr.Items.IndexOf(newvalue.ToString());
        }

        void OnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            // An index outside the entries, such as -1 when nothing is picked, becomes a null
            // SelectedItem. Any other index stores the entry's string, not the original source
            // object.
            if (pkr.SelectedIndex < 0 || pkr.SelectedIndex > pkr.Items.Count - 1)
                SelectedItem = null;
            else
                SelectedItem = pkr.Items[pkr.SelectedIndex];
        }
    }
}
