using System.Collections.Generic;
using VelvoLio.Models.Domain.Common;
using VelvoLio.Models.Domain.Enums;

namespace VelvoLio.CalibrationInterface
{
    /// <summary>
    /// A device of the network as calibration sees it; CalibratableParameters is null when it has
    /// nothing to calibrate.
    /// </summary>
    public interface IDeviceDetail
    {
        string Name { get; set; }
        HardwareType DeviceType { get; set; }
        HardwareType HardwareType { get; set; }
        string SerialNumber { get; set; }
        string PortNumber { get; set; }
        string FirmwareVersion { get; set; }
        byte[] YSIPAddress { get; set; }
        QCValue QCScore { get; set; }
        IList<byte[]> Parameters { get; set; }
        IList<IDeviceParameter> CalibratableParameters { get; set; }
    }
}
