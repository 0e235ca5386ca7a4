/*
 * Numbers the device kinds 0 to 14, with extra alias names that reuse those numbers, so an alias
 * and its target compare equal.
 */
namespace VelvoLio.Common
{
    /// <summary>
    /// NONE is 0, so an unset device type is NONE.
    /// </summary>
    public enum DeviceType
    {
        NONE = 0,

        EXOGO = 1,
        EXO3 = 2,
        EXOGOANDSONDE = 3,

        EXO2 = 4,
        EXO1 = 5,
        HydroCat = 6,
        SONDE_1ATM = 7,
        SONDE_BAROLEVEL = 8,
        EXOWIPER = 9,
        EXOBralevoEchoCTD = 10,
        EXOBralevoEchoNonCTD = 11,
        EXOWSharkEchoNonCTD = 12,
        EXOWSharkEchoNonCTDWiper = 13,
        EXOWSharkEchoWiper = 14,
        /// <summary>
        /// Because values are shared, Enum.ToString may print any one of the names for that number.
        /// </summary>
        None = NONE,
        NoDevice = NONE,
        ADAPTER = EXOGO,
        EXO2_SONDE = EXO2,
        EXOSONDE = EXO1
    }
}
