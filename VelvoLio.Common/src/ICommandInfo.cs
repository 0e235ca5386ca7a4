using System.Collections.Generic;

namespace VelvoLio.Common
{
    /// <summary>
    /// One request to a device: variable, device and measurement bytes, destination and data.
    /// </summary>
    public interface ICommandInfo
    {
        int Variable { get; set; }
        byte[] DeviceMeasurement { get; set; }
        byte[] DestinationAddress { get; set; }
        List<byte> Data { get; set; }
        int RepsonseWaitingTime { get; set; }
    }
}
