/*
 * Reads a 16-bit big-endian value from the first two payload bytes, at frame offsets 17 and 18.
 */
using System;
using VelvoLio.Common;
using VelvoLio.Interface;
namespace VelvoLio.Commands.Common
{
	public class MaxDataSize : IResponseParser
	{
		public object GetGenericData(byte[] data, Type dataType)
		{
			int intLen = Utility.Instance.GetDataLength(data);
			byte[] dataBuffer = { data[17], data[18] };
			return dataBuffer.ToShortFromBigEndian();
		}
	}
}
