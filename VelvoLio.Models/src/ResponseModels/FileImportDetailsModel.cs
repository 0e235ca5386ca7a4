/*
 * Describes one file offered for import as a SQLite row with an auto-increment ID: its name,
 * creation date and time, size and full name.
 */
using VelvoLio.Interface;
using MvvmHelpers;
using SQLite;

namespace VelvoLio.Models.ResponseModels
{
    public class FileImportDetailsModel : ObservableObject, IBusinessEntity
    {
        private bool _isSelected;
        private bool _isImported;

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string FileName { get; set; }
        public string CreatedDate { get; set; }
        public string CreateTime { get; set; }
        public int FileSize { get; set; }
        public string FullName { get; set; }

        /// <summary>
        /// IsSelected and IsImported notify bound views through SetProperty, which raises the event
        /// only when the value actually changes.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                SetProperty(ref _isSelected, value);
            }
        }

        public bool IsImported
        {
            get => _isImported;
            set
            {
                SetProperty(ref _isImported, value);
            }
        }
    }
}
