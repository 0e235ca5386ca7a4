/*
 * Models one logged data record: id, timestamp, index and fault status, plus one ParameterInfo for
 * each parameter, each carrying sequence, code, float value and serial number. The constructor
 * starts the parameter list empty, never null.
 */
using VelvoLio.Models.Domain.Common;
using System;
using System.Collections.Generic;

namespace VelvoLio.Models.BinaryFile
{
    public class DataRecord 
    {
        public byte RecordId { get; set; }
        public DateTime TimeStamp { get; set; }
        public uint Index { get; set; }
        public int SondeFaultStatus { get; set; }
        public IList<ParameterInfo> ParametersInfo { get; set; }

        public DataRecord()
        {
            ParametersInfo = new List<ParameterInfo>();
        }
    }

    public class ParameterInfo
    {
        public short Sequence { get; set; }
        public short Code { get; set; }
        public float Value { get; set; }
        public string SerialNumber { get; set; }
    }
}
