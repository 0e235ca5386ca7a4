/*
 * Describes one port's device: number, serial numbers, raw address bytes, parameter codes and
 * order. The constructor creates ParametersCode and DeviceInfo, while Address stays null until
 * set.
 */
using VelvoLio.Models.Domain.Common;
using System.Collections.Generic;
namespace VelvoLio.Models.BinaryFile
{
    public class PortInfo
    {
        public string PortNumber { get; set; }
        public DeviceInfo DeviceInfo { get; set; }
        public string SerialNumber { get; set; }
        public byte[] Address { get; set; }
        public string PcbSerialNumber { get; set; }
        public IList<short> ParametersCode { get; set; }
        public short SequenceNumber { get; set; }//Order in data type record i.e 1,2
        public PortInfo()
        {
            ParametersCode = new List<short>();
            DeviceInfo = new DeviceInfo();
        }
    }
}
