/*
 * Holds the details of one recorded data file: its text as a string array, its start and end times
 * as text, the dataset number, the site, the file naming, and the serial numbers of the
 * instruments in it.
 */
using System.Collections.Generic;

namespace VelvoLio.Models
{
    public class CSVRecordedDataModel
    {
        public string[] CSVAsString { get; set; }

        public string StartDateTime { get; set; }

        public string EndDateTime { get; set; }

        public int Dataset { get; set; }

        public string SiteName { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }

        public string FileNameWithoutExtension { get; set; }

        public List<string> InstrumentSerialNoList { get; set; }

        public string InstrumentName { get; set; }
    }
}
