/*
 * Holds the settings of one depth sensor. The identity text starts empty and the SmartQC score
 * starts as Unknown, while the mounting option, latitude, offset and altitude start at zero until
 * assigned.
 */
using VelvoLio.Models.Domain.Common;
using VelvoLio.Models.Domain.Enums;

namespace VelvoLio.Models.Domain.ExoSettings
{
    public class DepthSensorSettings
    {
        public HardwareType SensorType { get; set; }
        public string PortNumber { get; set; } = string.Empty;
        public string SerialNumber { get; set; } = string.Empty;
        public string FirmwareVersion { get; set; } = string.Empty;
        public QCValue DepthSmartQCScore { get; set; } = QCValue.Unknown;
        public short MountingOption { get; set; }
        public float Latitude { get; set; }
        public float Offset { get; set; }
        public float Altitude { get; set; }
    }
}
