using System.ComponentModel;
using System.Runtime.CompilerServices;
using VelvoLio.Interface;
using SQLite;

namespace VelvoLio.Models.DatabaseModels
{
    /// <summary>
    /// Site database Class.
    /// </summary>
    [Table("Site")]
    public class Site : IBusinessEntity, INotifyPropertyChanged
    {
        /// <summary>
        /// gets or sets value for ID.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        /// <summary>
        /// gets or sets value for SiteName.
        /// </summary>
        public string SiteName { get; set; }

        /// <summary>
        /// gets or sets value for SiteCreationDate.
        /// </summary>
        public string SiteCreationDate { get; set; }

        /// <summary>
        /// gets or sets value for SiteModifiedDate.
        /// </summary>
        public string SiteModifiedDate { get; set; }

        /// <summary>
        /// gets or sets value for SiteImage.
        /// </summary>
        public string SiteImage { get; set; }

        /// <summary>
        /// gets or sets value for SiteLocation.
        /// </summary>
        public string SiteLocation { get; set; }

        /// <summary>
        /// gets or sets value for SiteDescription.
        /// </summary>
        public string SiteDescription { get; set; }

        /// <summary>
        /// gets or sets value for CustomField1.
        /// </summary>
        public string CustomField1 { get; set; }

        /// <summary>
        /// gets or sets value for CustomField2.
        /// </summary>
        public string CustomField2 { get; set; }

        /// <summary>
        /// gets or sets value for CustomField3.
        /// </summary>
        public string CustomField3 { get; set; }

        /// <summary>
        /// gets or sets value for CustomField4.
        /// </summary>
        public string CustomField4 { get; set; }

        /// <summary>
        /// gets or sets value for CustomField5.
        /// </summary>
        public string CustomField5 { get; set; }

        /// <summary>
        /// is selected variable.
        /// </summary>
        private bool _isSelected;

        /// <summary>
        /// gets or sets a value indicating whether on is selected true/false
        /// </summary>
        public bool IsSelected
        {
            // ID is AutoIncrement, so new rows leave it at 0 and SQLite assigns it on insert. The
            // Table attribute keeps the table name "Site" even if the class is renamed. Dates are
            // plain strings with no format enforced here. Only IsSelected raises PropertyChanged;
            // edits to name, dates, image, location, description or custom fields do not refresh
            // bound views by themselves.
            get
            {
                return this._isSelected;
            }

            // IsSelected has no Ignore attribute, so SQLite-net stores it as a column. A UI
            // selection is written out whenever the site is updated.
            set
            {
                // This raises PropertyChanged on every set, even if the value is unchanged.
                this._isSelected = value;
                // The literal must match the property name. Renaming IsSelected without updating
                // it stops selection bindings from refreshing.
                this.OnPropertyChanged("IsSelected");
            }
        }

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
