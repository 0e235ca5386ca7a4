// Stand-in for the Xamarin.Forms.DataGrid package's columns, row colours and set-up call.
using System.Collections.Generic;

namespace Xamarin.Forms.DataGrid
{
    public class DataGridColumn
    {
        public string Title { get; set; }

        /// <summary>The binding path of the cell's value in a row's item.</summary>
        public string PropertyName { get; set; }
    }

    public class ColumnCollection : List<DataGridColumn>
    {
    }

    public interface IColorProvider
    {
    }

    /// <summary>Row background colours, taken in turn.</summary>
    public class PaletteCollection : List<Color>, IColorProvider
    {
    }

    public static class DataGridComponent
    {
        /// <summary>Loads this assembly before the XAML that names it; there is nothing else to set up.</summary>
        public static void Init()
        {
        }
    }
}
