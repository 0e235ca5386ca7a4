using System.ComponentModel;
using System.Runtime.CompilerServices;
using SQLite;

namespace VelvoLio.Models.DatabaseModels
{
    /// <summary>
    /// Parameter List model
    /// </summary>
    public class ParameterListModelDataView : INotifyPropertyChanged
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
        ///  serialnumber
        /// </summary>
        public string SerialNumber { get; set; }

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
            // ID has no AutoIncrement, so each row needs a caller-assigned unique value.
            // SerialNumber, ParameterCode, ParameterName, VisibilityOrder and IsEditable raise no
            // PropertyChanged, so a bound view does not see their later changes.
            get
            {
                return this.isVisible;
            }

            set
            {
                // There is no equality check, so re-assigning the same value still notifies
                // listeners.
                this.isVisible = value;
                // The string must stay identical to the property name. A mismatch silently breaks
                // bindings.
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
            // SelectedUnit and ConvertedUnit are independent. Setting one neither changes nor
            // notifies the other, so callers update both when a conversion applies.
            get { return this.selectedUnit; }
            set
            {
                // This notifies on every set, including repeats of the current unit.
                this.selectedUnit = value;
                this.OnPropertyChanged("SelectedUnit");
            }
        }

        /// <summary>
        /// converted unit
        /// </summary>
        private string convertedUnit { get; set; }

        /// <summary>
        /// converted unit name saved here
        /// </summary>
        public string ConvertedUnit
        {
            // The converted unit name is stored as given. This model does no conversion or
            // validation.
            get { return this.convertedUnit; }
            set
            {
                this.convertedUnit = value;
                // The literal must follow any rename of ConvertedUnit.
                this.OnPropertyChanged("ConvertedUnit");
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
