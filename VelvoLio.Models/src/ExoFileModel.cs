/*
 * Describes one data file as a SQLite row with an auto-increment ID. It holds the time span,
 * dataset, site, file naming and instrument name.
 */
using System.Collections.Generic;
using VelvoLio.Interface;
using MvvmHelpers;
using SQLite;

namespace VelvoLio.Models
{
    public class ExoFileModel : ObservableObject, IBusinessEntity
    {
        private bool _isSelected;
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string StartTime { get; set; }
        public string StartDateWithoutTime { get; set; }
        public string EndTime { get; set; }
        public string EndDateWithoutTime { get; set; }
        public int DataSetNumber { get; set; }
        public string SiteName { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public string FileNameWithoutExtension { get; set; }
        /// <summary>
        /// Marked Ignore, so SQLite neither stores nor loads this list. On a row read back from the
        /// table it stays null until filled separately.
        /// </summary>
        [Ignore]
        public List<string> InstrumentSerialNoList { get; set; }
        public string InstrumentName { get; set; }
        /// <summary>
        /// Notifies bound views through SetProperty when the value changes.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                SetProperty(ref _isSelected, value);
            }
        }
    }
}
