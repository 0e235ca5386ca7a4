/*
 * Provides a framed date field: tapping it opens a date picker, and the picked date is stored as a
 * month-day-year string in the bindable Date property, alongside a bindable Title. The view's
 * content binds to the view itself, so its bindings read these properties directly.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DateView : Frame
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
                                          propertyName: "Title",
                                          returnType: typeof(string),
                                          declaringType: typeof(DateView),
                                          defaultValue: string.Empty
                                          );
        public static readonly BindableProperty DateProperty = BindableProperty.Create(
                                          propertyName: "Date",
                                          returnType: typeof(string),
                                          declaringType: typeof(DateView),
                                          defaultValue: "MM-dd-yyyy"
                                          );
        public DateView()
        {
            InitializeComponent();
            // This must follow InitializeComponent, because Content exists only once the XAML is
            // loaded. It makes the content's bindings resolve against this view rather than an
            // inherited context.
            this.Content.BindingContext = this;
            datePicker.DateSelected += DatePicker_DateSelected;
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }
        public string Date
        {
            get => (string)GetValue(DateProperty);
            set => SetValue(DateProperty, value);
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Unfocusing first means the following Focus call always starts from an unfocused
            // picker, as on a repeated tap.
            if (datePicker.IsFocused)
            {
                datePicker.Unfocus();
            }
            datePicker.Focus();
        }
        void DatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            // The date is written as zero-padded month, day and four-digit year, replacing
            // whatever Date held before.
            Date = e.NewDate.ToString("MM-dd-yyyy");
        }
    }
}
