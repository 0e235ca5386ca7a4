/*
 * A row of table SensorSet; on insert the database assigns SensorSetID because it is
 * auto-incremented.
 */
using SQLite;
namespace VelvoLio.Models.DatabaseModels
{
    [Table("SensorSet")]
    public class SensorSet
    {
        [PrimaryKey]
        [AutoIncrement]
        [Column("SensorSetID")]
        public int SensorSetID { get; set; }
        [Column("SensorSetName")]
        public string SensorSetName { get; set; }
    }
}
