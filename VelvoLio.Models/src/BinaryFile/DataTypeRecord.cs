/*
 * Describes the header of a session: revision, parameter and sensor counts, and the logging
 * interval. Two dictionaries are keyed by a parameter's order, and a list holds one PortInfo per
 * port. The constructor creates all three collections empty.
 */
using System.Collections.Generic;

namespace VelvoLio.Models.BinaryFile
{
    public class DataTypeRecord 
    {
        public byte Id { get; set; }
        public string Revision { get; set; }
        public byte ParametersCount { get; set; }
        public float LoggingInterval { get; set; }//Storage interval
        public byte SensorsCount { get; set; }
        /// <summary>
        /// Dictionary.Add with an order already present throws, whereas the indexer replaces the
        /// earlier entry.
        /// </summary>
        public IDictionary<short, short> ParametersOrderAndCode { get; set; }
        public IDictionary<short, string> ParametersOrderAndSerialNumber { get; set; }
        public IList<PortInfo> PortDetails { get; set; }
        public DataTypeRecord()
        {
            PortDetails = new List<PortInfo>();
            ParametersOrderAndCode = new Dictionary<short, short>();
            ParametersOrderAndSerialNumber = new Dictionary<short, string>();
        }
    }
}
