/*
 * Three temperature unit choices, celcius, farenhite and kelvin, numbered 0 to 2.
 */
namespace VelvoLio.Common
{
	public enum TemperatureUnit
	{
		celcius = 0,
		farenhite = 1,
		kelvin = 2
	}
}
