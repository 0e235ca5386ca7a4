using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SQLite;

namespace VelvoLio.Models.DatabaseModels
{
    /// <summary>
    /// Parameters model
    /// </summary>
    public class ParametersModel : INotifyPropertyChanged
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
        /// parameter visible or not
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// user can select between the available units
        /// </summary>
        private string selectedUnit;

        /// <summary>
        /// SelectedUnit property
        /// </summary>
        public string SelectedUnit
        {
            // Of this model's properties, only SelectedUnit raises PropertyChanged. Changes to
            // IsVisible, VisibilityOrder, IsEditable or AvailableUnits after binding do not
            // refresh the UI by themselves.
            get { return this.selectedUnit; }
            set
            {
                // There is no equality check, so assigning the same unit again still raises
                // PropertyChanged.
                this.selectedUnit = value;
                // The literal must match the property name. Renaming one without the other leaves
                // listeners waiting for a name that never fires.
                this.OnPropertyChanged("SelectedUnit");
            }
        }

        /// <summary>
        /// order to load each item
        /// </summary>
        public int VisibilityOrder { get; set; }

        /// <summary>
        /// check for Is Available ConvertedUnit
        /// </summary>
        public bool IsConvertedUnitAvailable { get; set; }

        /// <summary>
        /// User can select from this list
        /// </summary>
        public List<string> AvailableUnits { get; set; }

        /// <summary>
        /// Check for the item is Editable or not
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
