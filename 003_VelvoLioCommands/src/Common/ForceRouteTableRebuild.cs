using VelvoLio.Interface;

namespace VelvoLio.Commands.Common
{
	/// <summary>
	/// Force route table rebuild.
	/// </summary>
	class ForceRouteTableRebuild : IResponseParser
	{
	}
}
