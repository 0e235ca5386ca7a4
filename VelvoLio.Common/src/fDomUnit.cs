/*
 * Single fDom unit choice; ppb is the only member, value 0.
 */
namespace VelvoLio.Common
{
	public enum fDomUnit
	{
		ppb = 0
	}
}
