/*
 * Three resistivity unit choices, ohm, kohm and mohm, numbered 0 to 2.
 */
namespace VelvoLio.Common
{
	public enum ResistivityUnit
	{
		ohm = 0,
		kohm = 1,
		mohm = 2
	}
}
