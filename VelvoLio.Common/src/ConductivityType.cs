/*
 * Two conductivity kinds, conductivity and specificconductance, numbered 0 and 1.
 */
using VelvoLio.Models;

namespace VelvoLio.Common
{
	public enum ConductivityType
    {
		conductivity = 0,
        specificconductance = 1
    }
}
