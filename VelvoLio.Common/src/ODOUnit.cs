/*
 * Two ODO unit choices, local and localb, numbered 0 and 1.
 */
namespace VelvoLio.Common
{
	public enum ODOUnit
	{
		local = 0,
		localb = 1
	}
}
