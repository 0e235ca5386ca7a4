/*
 * Holds instrument-level settings such as the identity, battery, barometer score, clock, GPS and
 * auto shut-off.
 */
using VelvoLio.Models.Domain.Enums;
using System;

namespace VelvoLio.Models.Domain.ExoSettings
{
    public class ExoGoSettings
    {
        public string SerialNumber { get; set; } = string.Empty;
        public string FirmwareVersion { get; set; } = string.Empty;
        public string RemainingBatteryPercentage { get; set; } = string.Empty;
        public QCValue BarometerSmartQCScore { get; set; } = QCValue.Unknown;
        public string InstrumentID { get; set; } = string.Empty;
        /// <summary>
        /// The clock defaults to the Unix epoch and the shut-off time to -1, rather than to zero
        /// values.
        /// </summary>
        public DateTime EXOCurrentTime { get; set; } = new DateTime(1970, 1, 1);
        public bool GPSEnabled { get; set; }
        public bool AutoShutOffEnabled { get; set; }
        public int AutoShutOffTimeInMinute { get; set; } = -1;
    }
}
