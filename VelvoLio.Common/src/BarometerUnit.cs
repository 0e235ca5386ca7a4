/*
 * Five barometer unit choices, numbered 0 through 4 in declaration order.
 */
namespace VelvoLio.Common
{
	public enum BarometerUnit
	{
		mbars = 0,
		inhg = 1,
		psi = 2,
		kpa = 3,
		atm = 4
	}
}
