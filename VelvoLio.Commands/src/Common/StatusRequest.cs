/*
 * Implements IResponseParser trivially: GetGenericData ignores its input and always returns null.
 */
using VelvoLio.Interface;

namespace VelvoLio.Commands.Common
{
	/// <summary>
	/// Status request.
	/// </summary>
	class StatusRequest : IResponseParser
	{
		public object GetGenericData(byte[] data, System.Type dataType)
		{
			return null;
		}
	}
}
