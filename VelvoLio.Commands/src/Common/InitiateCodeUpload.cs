/*
 * Implements IResponseParser without extracting any data from responses.
 */
using VelvoLio.Common;
using VelvoLio.Interface;

namespace VelvoLio.Commands.Common
{
	/// <summary>
	/// Initiate code upload.
	/// </summary>
	public class InitiateCodeUpload : IResponseParser
	{
		public object GetGenericData(byte[] data, System.Type dataType)
		{
			// Data and type are both ignored, even when null.
			return null;
		}
	}
}
