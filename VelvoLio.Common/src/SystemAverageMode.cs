/*
 * System averaging modes Default, Acclerated and Rapid, each with a KeyValue string matching its
 * number.
 */
namespace VelvoLio.Common
{
	public enum SystemAverageMode
	{
        [EnumValueData(Name = "Default", KeyValue = "0")]
        Default = 0,
        
        [EnumValueData(Name = "Acclerated", KeyValue = "1")]
        Acclerated = 1,
        
        [EnumValueData(Name = "Rapid", KeyValue = "2")]
        Rapid = 2
	}
}
