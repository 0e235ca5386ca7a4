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
    }
}

namespace VelvoLio.Models.Domain.Enums
{
    /// <summary>
    /// Outcome of a calibration; zero means not known.
    /// </summary>
    public enum CalibrationStatus
    {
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
        QSU = 1
    }

    /// <summary>
    /// Values follow declaration order: battery 0, memory 1, livedata 2.
    /// </summary>
    public enum LiveDataType : int
    {
        battery,
        memory,
        livedata
    }
}
