using VelvoLio.Interface;

namespace VelvoLio.Commands.Common
{
	/// <summary>
	/// Probe sleep.
	/// </summary>
	class ProbeSleep : IResponseParser
	{
	}
}
