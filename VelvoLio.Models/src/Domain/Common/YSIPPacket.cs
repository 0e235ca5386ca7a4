/*
 * A data holder for IYSIPPacket carrying destination address, variable number, measurement bytes
 * and data bytes, with no checks.
 */
using VelvoLio.Interface;

namespace VelvoLio.Models.Domain.Common
{
    public class YSIPPacket: IYSIPPacket
    {
        public byte[] DestinationAddress { get ; set; }
        public int Variable { get; set; }
        public byte[] DeviceMeasurement { get; set ; }
        public byte[] Data { get; set; }
    }
}
