/*
 * KeyValue differs from numeric value here: Normal is 0 keyed "2", Burst is 2 keyed "3".
 */
namespace VelvoLio.Common
{
	public enum LoggingMode
    {
        [EnumValueData(Name = "Normal", KeyValue = "2")]
        Normal = 0,

        [EnumValueData(Name = "Sample and Hold", KeyValue = "1")]
        SampleandHold = 1,

        [EnumValueData(Name = "Burst", KeyValue = "3")]
        Burst = 2
    }
}
