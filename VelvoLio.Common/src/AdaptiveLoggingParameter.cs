/*
 * Lists the readings adaptive logging can act on. Each member has an EnumValueData attribute with
 * a display label naming the quantity and unit, and a hex code string in KeyValue. No two members
 * share a KeyValue, so a code string maps back to exactly one member.
 */
namespace VelvoLio.Common
{
    /// <summary>
    /// KeyValue holds the protocol code for the parameter and differs from the enum number, so look
    /// up the attribute rather than casting.
    /// Members are numbered 0 to 32 in list order, so inserting a member shifts every later value.
    /// </summary>
    public enum AdaptiveLoggingParameter
    {
        /// <summary>
        /// For pH, (int)AdaptiveLoggingParameter.pH is 0 but KeyValue is the string "0x0003"; the
        /// 0x prefix stays in the string, so turning it into a number needs hex parsing that
        /// handles that prefix.
        /// </summary>
        [EnumValueData(Name = "pH (pH)", KeyValue = "0x0003")]
        pH = 0,

        [EnumValueData(Name = "pH (mV)", KeyValue = "0x0004")]
        pHmV = 1,

        [EnumValueData(Name = "Temperature (℃)", KeyValue = "0x000E")]
        TemperatureC = 2,

        [EnumValueData(Name = "Cond (µS/cm)", KeyValue = "0x0012")]
        ConduScm = 3,

        [EnumValueData(Name = "Sal (psu)", KeyValue = "0x0013")]
        Salpsu = 4,


        /// <summary>
        /// List order and code order differ: SpConduScm is 5 with code 0x0018, while TurbidityFNU
        /// after it is 6 with 0x0015, so sorting by enum value does not sort by code.
        /// </summary>
        [EnumValueData(Name = "Sp Cond (µS/cm)", KeyValue = "0x0018")]
        SpConduScm = 5,

        [EnumValueData(Name = "Turbidity (FNU)", KeyValue = "0x0015")]
        TurbidityFNU = 6,

        [EnumValueData(Name = "TSS (mg/L)", KeyValue = "0x0016")]
        TSSmgL = 7,

        [EnumValueData(Name = "Chlorophyll (µg/L)", KeyValue = "0x001A")]
        ChlorougL = 8,

        [EnumValueData(Name = "Chlorophyll (RFU)", KeyValue = "0x001F")]
        ChloroRFU = 9,

        [EnumValueData(Name = "Absolute Pressure (psi a)", KeyValue = "0x0023")]
        AbsolutePressurepsia = 10,

        [EnumValueData(Name = "Depth (m)", KeyValue = "0x0024")]
        Depthm = 11,

        [EnumValueData(Name = "fDOM (RFU)", KeyValue = "0x002E")]
        fDOMRFU = 12,

        [EnumValueData(Name = "fDOM (QSU)", KeyValue = "0x0037")]
        fDOMQSU = 13,

        [EnumValueData(Name = "Battery Power (voltage)", KeyValue = "0x0029")]
        BatteryPowerVolt = 14,

        [EnumValueData(Name = "Cable Power (voltage)", KeyValue = "0x002A")]
        CablePowerVolt = 15,

        [EnumValueData(Name = "Vertical Position (m)", KeyValue = "0x0056")]
        VerticalPositionm = 16,

        [EnumValueData(Name = "Wiper Position (voltage)", KeyValue = "0x0027")]
        WiperPositionvolt = 17,

        [EnumValueData(Name = "CL- (mV)", KeyValue = "0x004C")]
        ClmV = 18,

        [EnumValueData(Name = "CL- (mg/L)", KeyValue = "0x004D")]
        ClmgL = 19,

        [EnumValueData(Name = "NH3 (mg/L)", KeyValue = "0x004E")]
        NH3mgL = 20,

        [EnumValueData(Name = "NH4+ -N (mV)", KeyValue = "0x0043")]
        NH4NmV = 21,

        [EnumValueData(Name = "NH4+ -N (mg/L)", KeyValue = "0x0044")]
        NH4NmgL = 22,


        /// <summary>
        /// DOSat sits at 23 yet carries 0x0009, lower than every other code from TurbidityFNU
        /// onward, another case where position says nothing about the code.
        /// </summary>
        [EnumValueData(Name = "DO (%Sat)", KeyValue = "0x0009")]
        DOSat = 23,


        [EnumValueData(Name = "DO (%Local)", KeyValue = "0x004F")]
        DOLocal = 24,

        [EnumValueData(Name = "DO (mg/L)", KeyValue = "0x000A")]
        DOmgL = 25,

        [EnumValueData(Name = "nLFCond (µs/cm)", KeyValue = "0x0050")]
        nLFConduscm = 26,

        [EnumValueData(Name = "Gauge Pressure (psi g)", KeyValue = "0x003F")]
        Gaugepressurepsig = 27,

        [EnumValueData(Name = "TDS (mg/L)", KeyValue = "0x0055")]
        TDSmgL = 28,

        /// <summary>
        /// The identifier uses the µ character, which C# accepts as a letter, so code naming this
        /// member must use that exact character.
        /// </summary>
        [EnumValueData(Name = "Phycocyanin (µg/L)", KeyValue = "0x003A")]
        PhycocyaninµgL = 29,

        [EnumValueData(Name = "Phycocyanin (RFU)", KeyValue = "0x0021")]
        PhycocyaninRFU = 30,

        [EnumValueData(Name = "Phycoerythrin (µg/L)", KeyValue = "0x003B")]
        PhycoerythrinµgL = 31,

        /// <summary>
        /// PhycoerythrinRFU holds the top value, 32; appending a member after it gives 33 and
        /// leaves every existing number unchanged.
        /// </summary>
        [EnumValueData(Name = "Phycoerythrin (RFU)", KeyValue = "0x0020")]
        PhycoerythrinRFU = 32,
    }
}
