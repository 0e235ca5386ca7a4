/*
 * Stores one instrument serial number per SQLite row, tied to a data file by its file name without
 * extension.
 */
using VelvoLio.Interface;
using MvvmHelpers;
using SQLite;

namespace VelvoLio.Models
{
    public class InstrumentSerialNoModel : ObservableObject, IBusinessEntity
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string InstrumentSerialNo { get; set; }
        public string FileNameWithoutExtension { get; set; }
    }
}
