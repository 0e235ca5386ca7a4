/*
 * Implements IResponseParser with a parser that extracts nothing.
 */
using VelvoLio.Interface;

namespace VelvoLio.Commands.Common
{
	/// <summary>
	/// Probe sleep.
	/// </summary>
	class ProbeSleep : IResponseParser
	{
		public object GetGenericData(byte[] data, System.Type dataType)
		{
			// Any input, including null, gives null.
			return null;
		}
	}
}
