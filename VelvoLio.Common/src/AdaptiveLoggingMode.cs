/*
 * Adaptive logging choices Off, Below and Above; each KeyValue string matches its numeric value.
 */
namespace VelvoLio.Common
{
    public enum AdaptiveLoggingMode
    {
        [EnumValueData(Name = "Off", KeyValue = "0")]
        Off = 0,

        [EnumValueData(Name = "Below", KeyValue = "1")]
        Below = 1,

        [EnumValueData(Name = "Above", KeyValue = "2")]
        Above = 2
    }
}
