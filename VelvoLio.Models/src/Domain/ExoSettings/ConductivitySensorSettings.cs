/*
 * Holds the settings read for one conductivity sensor. The identity text defaults to empty strings
 * and each of the four SmartQC scores starts as QCValue.Unknown, so a field left unread is empty
 * or Unknown rather than null.
 */
using VelvoLio.Models.Domain.Common;
using VelvoLio.Models.Domain.Enums;

namespace VelvoLio.Models.Domain.ExoSettings
{
    public class ConductivitySensorSettings
    {
        public HardwareType SensorType { get; set; }
        public string PortNumber { get; set; } = string.Empty;
        public string SerialNumber { get; set; } = string.Empty;
        public string FirmwareVersion { get; set; } = string.Empty;
        public QCValue CondSmartQCScore { get; set; } = QCValue.Unknown;
        public QCValue SpCondSmartQCScore { get; set; } = QCValue.Unknown;
        public QCValue nLFCondSmartQCScore { get; set; } = QCValue.Unknown;
        public QCValue SalinitySmartQCScore { get; set; } = QCValue.Unknown;
        /// <summary>
        /// The numeric calibration settings have no defaults, so they start at 0 until assigned.
        /// </summary>
        public float ReferenceTemperature { get; set; }
        public float CellConstant { get; set; }
        public float TDSConversionFactor { get; set; }
        public float SpCondTempCo { get; set; }
    }
}
