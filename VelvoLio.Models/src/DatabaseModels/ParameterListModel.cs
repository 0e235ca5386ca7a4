using System.ComponentModel;
using System.Runtime.CompilerServices;
using SQLite;

namespace VelvoLio.Models.DatabaseModels
{
    /// <summary>
    /// Parameter List model
    /// </summary>
    public class ParameterListModel : INotifyPropertyChanged
    {
        /// <summary>
        /// unique id for each record
        /// </summary>
        [PrimaryKey]
        public long ID { get; set; }

        /// <summary>
        /// parameter code
        /// </summary>
        public int ParameterCode { get; set; }

        /// <summary>
        /// parameter name
        /// </summary>
        public string ParameterName { get; set; }

        /// <summary>
        /// visible or not
        /// </summary>
        private bool isVisible;

        /// <summary>
        /// property holds Visible or not
        /// </summary>
        public bool IsVisible
        {
            // ID is a primary key without AutoIncrement. Callers must assign a unique value before
            // insert, because SQLite rejects a second row with the same ID.
            get
            {
                return this.isVisible;
            }
            set
            {
                // This raises PropertyChanged on every set, even when the value is unchanged.
                this.isVisible = value;
                // The literal must track the property name on rename. Omitting the argument lets
                // CallerMemberName supply it.
                this.OnPropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// Is Is Multiple Unit Available
        /// </summary>
        private bool _ismultipleUnitAvailable;

        /// <summary>
        /// Gets or sets a value indicating whether Is Multiple Unit Available
        /// </summary>
        public bool IsMultipleUnitAvailable
        {
            // IsMultipleUnitAvailable, IsVisible and SelectedUnit notify. VisibilityOrder,
            // IsEditable, ParameterCode and ParameterName do not, so changing them after binding
            // needs a separate refresh.
            get { return this._ismultipleUnitAvailable; }
            set
            {
                this._ismultipleUnitAvailable = value;
                this.OnPropertyChanged("IsMultipleUnitAvailable");
            }
        }

        /// <summary>
        /// User can select between the available units
        /// </summary>
        private string selectedUnit { get; set; }

        /// <summary>
        /// property for selectedunit
        /// </summary>
        public string SelectedUnit
        {
            // The backing store is a private auto-property rather than a field. It acts only as
            // plain storage for SelectedUnit.
            get { return this.selectedUnit; }
            set
            {
                this.selectedUnit = value;
                this.OnPropertyChanged("SelectedUnit");
            }
        }

        /// <summary>
        /// order to show each item
        /// </summary>
        public int VisibilityOrder { get; set; }

        /// <summary>
        /// isEditable or not
        /// </summary>
        public bool IsEditable { get; set; }

        /// <summary>
        /// Property changed event propert
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// property change method.
        /// </summary>
        /// <param name="propertiesName">properties name.</param>
        public void OnPropertyChanged([CallerMemberName] string propertiesName = "")
        {
            //// if property change event is not null.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertiesName));
        }
    }
}
