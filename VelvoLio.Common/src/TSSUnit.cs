/*
 * Single TSS unit choice; gramperlitre is the only member, value 0.
 */
namespace VelvoLio.Common
{
	public enum TSSUnit
	{
		gramperlitre = 0
	}
}
