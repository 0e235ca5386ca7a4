using Xamarin.Forms;

namespace VelvoLio.Shared.Views
{
    /// <summary>
    /// Cell of a .bin file: name, start time, size and import status.
    /// </summary>
    public class BinCellView : SelectableCellView
    {
        public static readonly BindableProperty FileNameProperty = CreateText(nameof(FileName), typeof(BinCellView));
        public static readonly BindableProperty StartDateTimeProperty = CreateText(nameof(StartDateTime), typeof(BinCellView));
        public static readonly BindableProperty SizeProperty = CreateText(nameof(Size), typeof(BinCellView));
        public static readonly BindableProperty StatusProperty = CreateText(nameof(Status), typeof(BinCellView));
        public static readonly BindableProperty IsStatusVisibleProperty = BindableProperty.Create(nameof(IsStatusVisible), typeof(bool), typeof(BinCellView), true);

        public BinCellView()
        {
            AddLine(nameof(FileName));
            AddLine(nameof(StartDateTime), "Start");
            AddLine(nameof(Size), "Size");
            AddLine(nameof(Status), "Status").SetBinding(IsVisibleProperty, new Binding(nameof(IsStatusVisible), source: this));
        }

        public string FileName
        {
            get => (string)GetValue(FileNameProperty);
            set => SetValue(FileNameProperty, value);
        }

        public string StartDateTime
        {
            get => (string)GetValue(StartDateTimeProperty);
            set => SetValue(StartDateTimeProperty, value);
        }

        public string Size
        {
            get => (string)GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        public string Status
        {
            get => (string)GetValue(StatusProperty);
            set => SetValue(StatusProperty, value);
        }

        public bool IsStatusVisible
        {
            get => (bool)GetValue(IsStatusVisibleProperty);
            set => SetValue(IsStatusVisibleProperty, value);
        }
    }
}
