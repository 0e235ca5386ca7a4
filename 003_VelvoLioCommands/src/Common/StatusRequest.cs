using VelvoLio.Interface;

namespace VelvoLio.Commands.Common
{
	/// <summary>
	/// Status request.
	/// </summary>
	class StatusRequest : IResponseParser
	{
	}
}
