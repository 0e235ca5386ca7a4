/*
 * Maps rows of table ParameterInfoMaster; ParamterName is stored in column ParameterName, and no
 * primary key is declared.
 */
using SQLite;

namespace VelvoLio.Models.DatabaseModels
{
    [Table("ParameterInfoMaster")]
    public class ParameterInfoDto
    {
        [Column("ParameterCode")]
        public int ParameterCode { get; set; }
        [Column("ParameterName")]
        public string ParamterName { get; set; }
        [Column("PrimaryUnitID")]
        public int PrimaryUnitId { get; set; }
    }
}
