/*
 * Links one sensor set to one parameter per row; ID is auto-incremented, and both link columns are
 * declared NotNull, with ParameterID held as text.
 */
using SQLite;

namespace VelvoLio.Models.DatabaseModels
{
    [Table("SensorSetParameterMapping")]
    public class SensorSetParameterMapping
    {
        [PrimaryKey]
        [AutoIncrement]
        [Column("ID")]
        public int ID { get; set; }

        [Column("SensorSetID")]
        [NotNull]
        public int SensorSetID { get; set; }

        [Column("ParameterID")]
        [NotNull]
        public string ParameterID { get; set; }
    }
}
