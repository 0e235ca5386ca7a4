using VelvoLio.Interface;

namespace VelvoLio.Commands.Common
{
	/// <summary>
	/// Force route table rebuild.
	/// </summary>
	class ForceRouteTableRebuild : IResponseParser
	{
		public object GetGenericData(byte[] data, System.Type dataType)
		{
			return null;
		}
	}
}
