/*
 * Groups one data type record and site info with the data records that follow them; only
 * DataRecords starts non-null.
 */
using System.Collections.Generic;

namespace VelvoLio.Models.BinaryFile
{
    public class Session 
    {
        public DataTypeRecord DataTypeRecord { get; set; }
        public SiteInfo SiteInfo { get; set; }
        public IList<DataRecord> DataRecords { get; set; }

        public Session()
        {
            DataRecords = new List<DataRecord>();
        }
    }
}
