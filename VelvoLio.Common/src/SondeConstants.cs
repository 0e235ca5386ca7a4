/*
 * Holds integer codes for sonde measurement parameters, grouped by sensor into separate classes,
 * plus NAK reply codes. Classes share values, for example 17, 19, 25, 35, 36 and 86 each appear in
 * more than one class. A code therefore does not identify its class, and comparisons should use
 * the number itself.
 */
namespace VelvoLio.Common
{
    public class TemparatureMeasurementConstants
    {
        public const int INT_TEMP = 11;
        public const int INT_TEMP_Celcius = 12;
        public const int EXT_TEMP = 13;
        public const int EXT_TEMP_Celcius = 14;
    }
    /// <summary>
    /// All four values appear again in BGAPCMeasurementConstants under the same names.
    /// </summary>
    public class CHLMeasurementConstants
    {
        public const int CHL = 25;
        public const int CHL_RFU = 31;
        public const int CHL_RAW = 47;
        public const int CHL_UGL = 26;
    }
    public class PHMeasurementConstants
    {
        public const int PH = 2;
        public const int PH_UNITS = 3;
        public const int PH_MV = 4;
        public const int PH_ORP = 5;
        public const int PH_ORP_MV = 6;
        public const int PH_ORP_MV_UNADJUSTED = 7;
    }
    public class AmmoniumMeasurementConstants
    {
        public const int AMMONIUM = 72;
        public const int AMMONIUM_MV = 73;
        public const int AMMONIUM_MGL = 74;
    }
    public class ChlorineMeasurementConstants
    {
        public const int CHLORINE = 75;
        public const int CHLORINE_MV = 76;
        public const int CHLORINE_MGL = 77;
    }
    public class TurbidityMeasurementConstants
    {
        public const int TURBIDITY = 20;
        public const int TURBIDITY_FNU = 21;
        public const int TURBIDITY_TSS = 22;
        public const int TURBIDITY_RAW = 23;

    }
    /// <summary>
    /// COND (17) and COND_SALINITY (19) reuse conductivity codes that are also defined in
    /// ConductivityMeasurementConstants.
    /// </summary>
    public class ODOMeasurementConstants
    {
        public const int ODO = 8;
        public const int COND = 17;
        public const int ODO_SATURATION = 9;
        public const int ODO_MGL = 10;
        public const int ODO_LOCAL = 79;
        public const int COND_SALINITY = 19;
    }
    public class BGAPCMeasurementConstants
    {
        public const int BGA_PC = 29;
        public const int CHL = 25;
        public const int BGA_PC_RFU = 33;
        public const int BGA_PC_RAW = 49;
        public const int BGA_PC_UGL = 58;
        public const int CHL_RFU = 31;
        public const int CHL_RAW = 47;
        public const int CHL_UGL = 26;
    }
    public class BGAPEMeasurementConstants
    {
        public const int BGA_PE = 27;
        public const int BGA_PE_RFU = 32;
        public const int BGA_PE_RAW = 48;
        public const int BGA_PE_UGL = 59;
    }

    public class ConductivityMeasurementConstants
    {
        public const int CONDUCTIVITY = 17;
        public const int CONDUCTIVITY_USCM = 18;
        public const int CONDUCTIVITY_SPCOND = 24;
        public const int CONDUCTIVITY_SALINITY = 19;
        public const int CONDUCTIVITY_NLFCOND = 80;
        public const int CONDUCTIVITY_TDS = 85;
        /// <summary>
        /// PRESSURE_PSIA (35) has the same value as DepthNonVented.PRESSURE_PSIA and differs from
        /// GenericConstants.PRESSURE (34).
        /// </summary>
        public const int PRESSURE_PSIA = 35;

    }
    public class FDOMMeasurementConstants
    {
        public const int FDOM_RAW = 45;
        public const int FDOM_RFU = 46;
        public const int FDOM_QSU = 55;

    }
    /// <summary>
    /// Together these codes fill the range 99 to 107, although they are declared out of numeric
    /// order.
    /// </summary>
    public class DeepUVWWMeasurementConstants
    {
        public const int CH_A = 99;

        public const int CH_T = 103;
        public const int CH_A_RAW = 100;

        public const int CH_A_RFU = 101;
        public const int CH_A_CONC = 102;
        public const int CH_T_RAW = 104;
        public const int CH_T_RFU = 105;
        public const int CH_T_CONC = 106;
        public const int CH_AT_RATIO = 107;
    }
    /// <summary>
    /// These codes are declared out of numeric order and lie between 108 and 122.
    /// </summary>
    public class DeepUVNOXMeasurementConstants
    {

        public const int CH238 = 108;
        public const int CH275 = 114;
        public const int CH275_REF = 116;
        public const int NOX = 120;
        public const int CH238_RAW = 109;
        public const int CH238_REF_RAW = 111;
        public const int Ch238_A = 112;
        public const int CH238_A_TURBCORR = 113;
        public const int CH275_RAW = 115;
        public const int CH275_REF_RAW = 117;
        public const int Ch275_A = 118;
        public const int CH275_A_TURBCORR = 119;
        public const int NOX_RAW = 121;
        public const int NOX_MGL = 122;



    }
    /// <summary>
    /// Vented and non-vented depth differ only in their first pressure code, 63 here and 35 in
    /// DepthNonVented. Depth (36) and vertical position (86) are shared.
    /// </summary>
    public class DepthVented
    {
        public const int PRESSURE_PSIG = 63;
        public const int PRESSURE_DEPTH = 36;
        public const int PRESSURE_VERT_POS = 86;
    }
    public class DepthNonVented
    {
        public const int PRESSURE_PSIA = 35;
        public const int PRESSURE_DEPTH = 36;
        public const int PRESSURE_VERT_POS = 86;
    }
    public class Wiper
    {
        public const int WIPER = 38;
        public const int WIPER_POSITION = 39;
    }
    public class VariableFluroscent
    {
        public const int VARIABLE_FLUROSCENT = 83;
        public const int VF_UNITS_TBD = 84;
    }

    /// <summary>
    /// Zero is reserved, and 1 to 8 name the reasons a device gives when it rejects a request.
    /// </summary>
    public class NackErrors
    {
        public const int RESERVED = 0;
        public const int NAK_NOT_VALID_REQUEST_FOR_THIS_DEVICE = 1;
        public const int NAK_VALID_BUT_DATA_IS_INVALID_UNDER_OVER_RANGE = 2;
        public const int NAK_VALID_BUT_DATA_IS_INVALID_MISSING_DATA = 3;
        public const int NAK_VALID_BUT_RESULTS_OF_COMPUTATION_ARE_INVALID_UNDR_OVER_RANGE = 4;
        public const int NAK_VALID_BUT_ACTION_IS_NOT_PERMITTED = 5;
        public const int NAK_VALID_BUT_DATA_IS_INVALID_TOO_MUCH_DATA = 6;
        public const int NAK_VALID_BUT_ATTEMPT_TO_WRITE_TO_FLASH_MAY_HAVE_FAILED = 7;
        public const int NAK_VALID_BUT_DATA_IS_INVALID_OUT_OF_ORDER = 8;


    }
}
