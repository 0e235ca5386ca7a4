/*
 * Without a Table attribute, sqlite-net names the table after the class; Unit is stored in column
 * Name.
 */
using SQLite;

namespace VelvoLio.Models.DatabaseModels
{
    public class UnitsDto
    {
        [PrimaryKey]
        [Column("ID")]
        public int Id { get; set; }
        [Column("Name")]
        public string Unit { get; set; }
    }
}
