/*
 * Holds unit label strings for display. Several labels repeat: three conductivity labels are
 * "ms/cm", TDS and TSS both use "g/L", pressure and GPS altitude use "ft", and latitude and
 * longitude use "°". A label therefore cannot be mapped back to a single unit.
 */
namespace VelvoLio.Common
{
    public class UnitConstants
    {
        public const string temperatureKelvin = "K";
        public const string barometerATM = "ATM";
        public const string batometerInHg = "INHG";
        public const string barometerKPA = "KPA";
        public const string barometerMBar = "MBARS";
        public const string barometerPSI = "PSI";
        public const string doLocalb = "%localB";
        public const string conductivityMSCM = "ms/cm";
        public const string conductanceSP = "ms/cm";
        public const string conductivityNLS = "ms/cm";
        public const string resistivityKOhm = "kohms-cm";
        public const string resistivityMOhm = "mohms-cm";
        public const string resistivityOhm = "ohms-cm";
        public const string salinityPPT = "ppt";
        public const string tdsGm = "g/L";
        public const string tdsKg = "Kg/L";
        public const string turbNTU = "NTU";
        public const string tssGL = "g/L";
        public const string fdomPPB = "ppb";
        public const string pressureDep = "Bars";
        public const string pressureFeet = "ft";
        public const string pressureBarg = "bar g";
        public const string gpsAltFeet = "ft";
        /// <summary>
        /// The degree sign is a non-ASCII character, so the source file's encoding must preserve
        /// it.
        /// </summary>
        public const string latFeet = "°";
        public const string longFeet = "°";
        public const string temperatureFarenhite = "°F";
    }
}
