/*
 * ID is a long primary key without AutoIncrement, so each row needs an ID from the caller.
 */
using SQLite;

namespace VelvoLio.Models.DatabaseModels
{
    public class UnitsListModel
    {
        [PrimaryKey]
        public long ID { get; set; }
        public string Name { get; set; }
        public int ParameterID { get; set; }
        public int UnitID { get; set; }
    }
}
