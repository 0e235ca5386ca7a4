/*
 * Single turbidity unit choice; ntu is the only member, value 0.
 */
namespace VelvoLio.Common
{
	public enum TurbidityUnit
	{
		ntu = 0
	}
}
