/*
 * Two pressure type choices, bara and barg, numbered 0 and 1.
 */
namespace VelvoLio.Common
{
	public enum PressureType
	{
		bara = 0,
		barg = 1
	}
}
