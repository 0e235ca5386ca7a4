using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace XamForms.PickerView
{
    /// <summary>
    /// Picks a number digit by digit: one 0-9 column per integer digit, then one per decimal
    /// digit. Value is the number the columns show; setting it turns the columns.
    /// </summary>
    public class NumbersPickerView : ContentView
    {
        private static readonly List<string> Digits = Enumerable.Range(0, 10).Select(d => d.ToString()).ToList();

        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(NumbersPickerView), 0d, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((NumbersPickerView)b).ShowValue());
        public static readonly BindableProperty IntegerDigitLengthProperty = BindableProperty.Create(nameof(IntegerDigitLength), typeof(int), typeof(NumbersPickerView), 1,
            propertyChanged: (b, o, n) => ((NumbersPickerView)b).BuildColumns());
        public static readonly BindableProperty DecimalDigitLengthProperty = BindableProperty.Create(nameof(DecimalDigitLength), typeof(int), typeof(NumbersPickerView), 0,
            propertyChanged: (b, o, n) => ((NumbersPickerView)b).BuildColumns());
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(NumbersPickerView), 14d,
            propertyChanged: (b, o, n) => ((NumbersPickerView)b).BuildColumns());
        public static readonly BindableProperty ColumnWidthProperty = BindableProperty.Create(nameof(ColumnWidth), typeof(double), typeof(NumbersPickerView), 40d,
            propertyChanged: (b, o, n) => ((NumbersPickerView)b).BuildColumns());

        private readonly StackLayout columns = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center };
        private readonly List<Picker> pickers = new List<Picker>();
        private bool isShowingValue;

        public NumbersPickerView()
        {
            Content = columns;
            BuildColumns();
        }

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public int IntegerDigitLength
        {
            get => (int)GetValue(IntegerDigitLengthProperty);
            set => SetValue(IntegerDigitLengthProperty, value);
        }

        public int DecimalDigitLength
        {
            get => (int)GetValue(DecimalDigitLengthProperty);
            set => SetValue(DecimalDigitLengthProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public double ColumnWidth
        {
            get => (double)GetValue(ColumnWidthProperty);
            set => SetValue(ColumnWidthProperty, value);
        }

        private void BuildColumns()
        {
            columns.Children.Clear();
            pickers.Clear();
            for (int i = 0; i < IntegerDigitLength + DecimalDigitLength; i++)
            {
                if (i == IntegerDigitLength && i > 0)
                {
                    columns.Children.Add(new Label { Text = ".", FontSize = FontSize, VerticalOptions = LayoutOptions.Center });
                }
                var picker = new Picker { ItemsSource = Digits, WidthRequest = ColumnWidth, FontSize = FontSize };
                picker.SelectedIndexChanged += (sender, e) => ReadValue();
                pickers.Add(picker);
                columns.Children.Add(picker);
            }
            ShowValue();
        }

        private void ReadValue()
        {
            if (isShowingValue)
            {
                return;
            }
            long number = pickers.Aggregate(0L, (sum, picker) => sum * 10 + Math.Max(picker.SelectedIndex, 0));
            Value = number / Math.Pow(10, DecimalDigitLength);
        }

        private void ShowValue()
        {
            isShowingValue = true;
            long number = (long)Math.Round(Math.Abs(Value) * Math.Pow(10, DecimalDigitLength));
            for (int i = pickers.Count - 1; i >= 0; i--)
            {
                pickers[i].SelectedIndex = (int)(number % 10);
                number /= 10;
            }
            isShowingValue = false;
        }
    }
}
