/*
 * Declares the numeric codes for hardware kinds, calibration outcomes, fDOM output units and live
 * data types. Many later members of HardwareType and FdomParam are aliases that share a value with
 * an earlier member. Because of this, ToString on such a value may return any of the names that
 * hold it, so stored or compared data should use the number rather than the name.
 */
namespace VelvoLio.Models.Domain.Common
{
    /// <summary>
    /// Sensor and instrument hardware kinds; the numbers are the device codes.
    /// </summary>
    public enum HardwareType
    {
        /// <summary>
        /// Zero is the fallback for codes that are not recognised.
        /// </summary>
        Unknown = 0,
        PH_ORP = 1,
        PH = 2,
        Ammonium = 3,
        Potasium = 4,
        Nitrate = 5,
        Chloride = 6,
        Optical_DO = 7,
        Conductivity = 8,
        Wet_Cal_Cond_Temp = 9,
        High_Accuracy_Cond_Temp = 10,
        Wiped_Conductivity = 11,
        Mfg_Tester_For_Cond_For_CT_Probe = 12,
        Turbidity = 13,
        EXO_Sonde_1 = 14,
        EXO_Sonde_2 = 15,
        EXO_Sonde_3 = 16,
        EXO_Sonde_1_5 = 17,
        TAL_PC = 18,
        TAL_PE = 19,
        Depth_Non_Vented_0_250m = 20,
        Depth_Non_Vented_0_100m = 21,
        Depth_Non_Vented_0_10m = 22,
        Depth_Vented_0_10m = 23,
        Wiper = 24,
        SOA = 25,
        Handheld = 26,
        fDOM = 27,
        METAL = 28,
        TEST = 29,
        TEST_HACT = 30,
        Phloptode = 31,
        Deep_UV = 32,
        SOA_DCP_2 = 33,
        EXOGO = 34,
        PAR = 35,
        Tryptophan = 36,
        Optical_Nox = 37,
        VF = 38,
        ODO_CT = 39,
        ODO_T = 40,
        TURB_T = 41,
        Bulkhead = 42,
        /// <summary>
        /// New kinds must take new numbers, because existing values are matched against device
        /// data.
        /// </summary>
        ProDOO = 43,
        Tds5100 = 44,
        PH_ORP_60 = 45,
        PH_ORP_100 = 46,
        PvO = 47,
        C = 48,
        ORP_STAINLESS = 49,
        Vcsa = 50,
        /// <summary>
        /// Vcsa and VCSA differ only in letter case but hold separate codes, 50 and 51. Name
        /// matching must therefore stay case-sensitive to keep them apart.
        /// </summary>
        VCSA = 51,
        Depth = 52,
        TSS = 53,
        MINI_AQUA_TROLL = 54,
        AQUA_TROLL200 = 55,
        AQUA_TROLL600 = 56,
        AQUA_TROLL600_VENT = 57,
        BralevoAir = 58,
        BralevoAirV1 = 59,
        BralevoAirV2 = 60,
        BralevoAirV3 = 61,
        BralevoAirV4 = 62,
        BralevoFlowV1P1 = 63,
        BralevoFlowV1P2 = 64,
        BralevoFlowV1P3 = 65,
        BralevoFlowV1P4 = 66,
        BralevoSense = 67,
        BralevoSenseV1 = 68,
        BralevoSenseV2 = 69,
        BralevoSenseV3 = 70,
        BralevoSenseV4 = 71,
        Shifter = 72,
        BralevoAmbrella = 73,
        Sonde = 74,
        EXO_12 = 75,
        DOO = 76,
        Conductivity_CTAODepth = 77,
        /// <summary>
        /// Codes 78 through 81 are not declared. Casting one of them gives a value that
        /// Enum.IsDefined reports as undefined and that prints as its bare number.
        /// </summary>
        Depth_4add4B_V1_0 = 82,
        Depth_4add4B_V1_2 = 83,
        Depth_6add16B_V1_0 = 84,
        Depth_6add16B_V1_2 = 85,
        DEPTH_MEASUREMENT_DEVICE = 86,
        DEPTH_MEASUREMENT_DEVICE_V2 = 87,
        DEPTH_MEASUREMENT_DEVICE_ZERO_ALTITUDE = 88,
        DEPTH_MEASUREMENT_DEVICE_ZERO_ALTITUDE_V2 = 89,
        W_16 = 90,
        W_23 = 91,
        W_100 = 92,
        W_130_Ft = 93,
        // Names used by callers for the kinds above.
        ODO = Optical_DO,
        /// <summary>
        /// Aliases compare equal to their target: (HardwareType)7 == HardwareType.ODO is true. A
        /// switch cannot list ODO and Optical_DO as separate case labels, because duplicate case
        /// values do not compile.
        /// </summary>
        OptiCalDO = Optical_DO,
        Ph = PH,
        PHORPISE = PH_ORP,
        Nh4 = Ammonium,
        NH4_ISE = Ammonium,
        NO3 = Nitrate,
        NO3_ISE = Nitrate,
        Cl = Chloride,
        ChloridePro = Chloride,
        COND = Conductivity,
        Conductivity_CT = Conductivity,
        WipedCOND = Wiped_Conductivity,
        Conductivity_Wiped = Wiped_Conductivity,
        /// <summary>
        /// This alias points to ODO_CT (39), not to Optical_DO (7), even though the other DO names
        /// above resolve to 7.
        /// </summary>
        Conductivity_ODO = ODO_CT,
        // The device settings pages' names for the four depth models (1.7.1-1.7.4); they treat all four alike.
        Depth_400 = Depth_Non_Vented_0_250m,
        Depth_100 = Depth_Non_Vented_0_100m,
        Depth_Std = Depth_Non_Vented_0_10m,
        Depth_200 = Depth_Vented_0_10m,
        TURB = Turbidity,
        TU = Turbidity,
        CondMPlusTrubidity = Turbidity,
        TALPCON = TAL_PC,
        TALPEON = TAL_PE,
        Cond_PLUS_FDOM = fDOM,
        Cond_PLUS_PAR = PAR,
        /// <summary>
        /// The fourth sonde names, DG_Ex_Sonde_D2 and Sonde4, resolve to EXO_Sonde_1_5 (17), not to
        /// any code after 16.
        /// </summary>
        DG_Ex_Sonde_S1 = EXO_Sonde_1,
        DG_Ex_Sonde_S2 = EXO_Sonde_2,
        DG_Ex_Sonde_D1 = EXO_Sonde_3,
        DG_Ex_Sonde_D2 = EXO_Sonde_1_5,
        Sonde1 = EXO_Sonde_1,
        Sonde2 = EXO_Sonde_2,
        Sonde3 = EXO_Sonde_3,
        Sonde4 = EXO_Sonde_1_5,
        EXO_ONE = EXO_Sonde_1,
        EXO_TWO = EXO_Sonde_2,
        EXO_THREE = EXO_Sonde_3,
        DG_Ex_Wiper = Wiper,
        Octo_Sensor = Wiper,
        /// <summary>
        /// These three names resolve to EXOGO (34), which is separate from the EXO_Sonde codes 14
        /// to 17 that EXO_ONE, EXO_TWO and EXO_THREE use.
        /// </summary>
        DG_Ex_Adapter = EXOGO,
        Exo = EXOGO,
        EXOSONDE = EXOGO,
    }
}

namespace VelvoLio.Models.Domain.Enums
{
    /// <summary>
    /// Outcome of a calibration; zero means not known.
    /// </summary>
    public enum CalibrationStatus
    {
        /// <summary>
        /// An unassigned CalibrationStatus field defaults to Unknown, because default of an enum is
        /// zero.
        /// </summary>
        Unknown = 0,
        Completed = 1,
        FactoryReset = 2,
        CompletedWithWarnings = 3,
        Error = 4
    }

}

namespace VelvoLio.Models
{

    /// <summary>
    /// Output units for fDOM readings.
    /// </summary>
    public enum FdomParam : int
    {
        RFU = 0,
        QSU = 1,
        TRYP = 2,
        /// <summary>
        /// FDOM maps to RFU (0), while Fdom further down maps to QSU (1). Parsing the text "fdom"
        /// without regard to case could land on either value.
        /// </summary>
        FDOM = RFU,
        Fnu = RFU,
        Updownlooker = RFU,
        Fdom = QSU,
        Upward = QSU
    }

    /// <summary>
    /// Values follow declaration order: battery 0, memory 1, livedata 2.
    /// </summary>
    public enum LiveDataType : int
    {
        /// <summary>
        /// No member is numbered explicitly, so inserting or reordering members here would shift
        /// the stored numbers.
        /// </summary>
        battery,
        memory,
        livedata
    }
}
