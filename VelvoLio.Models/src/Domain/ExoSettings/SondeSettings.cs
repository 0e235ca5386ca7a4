/*
 * Holds sonde-level settings: the identity, the battery as text, the remaining memory as a float,
 * the instrument ID, the clock, the hardware type and the averaging mode.
 */
using VelvoLio.Models.Domain.Common;
using System;

namespace VelvoLio.Models.Domain.ExoSettings
{
    public class SondeSettings
    {
        public string SerialNumber { get; set; } = string.Empty;
        public string FirmwareVersion { get; set; } = string.Empty;
        public string RemainingBatteryPercentage { get; set; } = string.Empty;
        public float RemainingMemoryPercentage { get; set; }
        public string InstrumentID { get; set; } = string.Empty;
        /// <summary>
        /// The clock defaults to the Unix epoch and the averaging mode to Unknown, rather than to
        /// zero values.
        /// </summary>
        public DateTime SondeDateTime { get; set; } = new DateTime(1970, 1, 1);
        public HardwareType SondeType { get; set; }
        public AveragingMode SondeAveragingMode { get; set; } = AveragingMode.Unknown;
    }
}
