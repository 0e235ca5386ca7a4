using System.Collections.Generic;
using VelvoLio.CalibrationInterface;
using VelvoLio.Models.Domain.Common;
using VelvoLio.Models.Domain.Enums;

namespace VelvoLio.CalibrationEngine.Models
{
    public class DeviceDetail : IDeviceDetail
    {
        public string Name { get; set; }
        public HardwareType DeviceType { get; set; }
        public HardwareType HardwareType { get; set; }
        public string SerialNumber { get; set; }
        public string PortNumber { get; set; }
        public string FirmwareVersion { get; set; }
        public byte[] YSIPAddress { get; set; }
        public QCValue QCScore { get; set; }
        public IList<byte[]> Parameters { get; set; }

        /// <summary>
        /// Null when the device has nothing to calibrate.
        /// </summary>
        public IList<IDeviceParameter> CalibratableParameters { get; set; }
    }
}
