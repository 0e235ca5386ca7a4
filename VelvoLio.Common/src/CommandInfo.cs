/*
 * Carries one device command: a variable number, measurement and destination byte arrays, a
 * payload list, and a response wait that defaults to 500.
 */
using System.Collections.Generic;
using VelvoLio.Interface;

namespace VelvoLio.Common
{
    public class CommandInfo : ICommandInfo
    {
        public int Variable { get; set; }
        public byte[] DeviceMeasurement { get; set; }
        public byte[] DestinationAddress { get; set; }
        public List<byte> Data { get; set; }
        public int RepsonseWaitingTime { get; set; } = 500;
    }

}
