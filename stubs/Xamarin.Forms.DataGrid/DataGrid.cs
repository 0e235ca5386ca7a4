// Stand-in for the Xamarin.Forms.DataGrid package's DataGrid: a view that holds its columns, rows and looks
// (nothing is drawn here).
using System.Collections;
using Xamarin.Forms;

namespace Xamarin.Forms.DataGrid
{
    public class DataGrid : View
    {
        public static readonly BindableProperty ColumnsProperty =
            BindableProperty.Create(nameof(Columns), typeof(ColumnCollection), typeof(DataGrid), null);

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(DataGrid), null);

        public static readonly BindableProperty IsRefreshingProperty =
            BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(DataGrid), false);

        public ColumnCollection Columns
        {
            get { return (ColumnCollection)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public bool IsRefreshing
        {
            get { return (bool)GetValue(IsRefreshingProperty); }
            set { SetValue(IsRefreshingProperty, value); }
        }

        public Color BorderColor { get; set; }
        public Color HeaderBackground { get; set; }
        public int HeaderHeight { get; set; }
        public int RowHeight { get; set; }
        public Style HeaderLabelStyle { get; set; }
        public bool SelectionEnabled { get; set; }
        public IColorProvider RowsBackgroundColorPalette { get; set; }
    }
}
