/*
 * Holds the settings of one optical DO sensor and its cap. These are the identity, three SmartQC
 * scores, the gain, the cap serial number and its update time, the K1 to K7 and KC constants as
 * text, and three coefficient lists.
 */
using VelvoLio.Models.Domain.Common;
using VelvoLio.Models.Domain.Enums;
using System;
using System.Collections.Generic;

namespace VelvoLio.Models.Domain.ExoSettings
{
    public class OpticalDOSensorSettings
    {
        public string SerialNumber { get; set; } = string.Empty;
        public HardwareType SensorType { get; set; }
        public string FirmwareVersion { get; set; } = string.Empty;
        public QCValue DOLocalSmartQCScore { get; set; } = QCValue.Unknown;
        public QCValue DOSatSmartQCScore { get; set; } = QCValue.Unknown;
        public QCValue DOMgLSmartQCScore { get; set; } = QCValue.Unknown;
        /// <summary>
        /// Unlike the identity fields above, the port, gain, cap and K fields have no default and
        /// stay null until set.
        /// </summary>
        public string PortNumber { get; set; }
        public string DOGain { get; set; }
        public string DOCapSerialNumber { get; set; }
        public DateTime CapSettingsLastUpdated { get; set; }
        public string K1 { get; set; }
        public string K2 { get; set; }
        public string K3 { get; set; }
        public string K4 { get; set; }
        public string K5 { get; set; }
        public string K6 { get; set; }
        public string K7 { get; set; }
        public string KC { get; set; }
        /// <summary>
        /// The three coefficient lists are not created here, so each is null until a caller assigns
        /// it.
        /// </summary>
        public List<float> ListOfUserCalCoeff { get; set; }
        public List<float> ListOfTempCoeff { get; set; }
        public List<float> ListOfCoeff { get; set; }
    }
}
