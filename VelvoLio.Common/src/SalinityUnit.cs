/*
 * Two salinity unit choices, psu and ppt, numbered 0 and 1.
 */
namespace VelvoLio.Common
{
	public enum SalinityUnit
	{
		psu = 0,
		ppt = 1
	}
}
