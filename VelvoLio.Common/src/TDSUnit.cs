/*
 * Two TDS unit choices, gram and kilogram, numbered 0 and 1.
 */
namespace VelvoLio.Common
{
	public enum TDSUnit
	{
		gram = 0,
		kilogram = 1
	}
}
