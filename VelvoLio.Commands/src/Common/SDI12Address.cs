/*
 * Returns the first payload byte, found at frame offset 17, widened to an int.
 */
using System;
using System.Linq;
using VelvoLio.Common;
using VelvoLio.Interface;

namespace VelvoLio.Commands.Common
{
	public class SDI12Address : IResponseParser
	{
		public object GetGenericData(byte[] data, Type dataType)
		{
			int intLen = Utility.Instance.GetDataLength(data);
			var dataArr = data.Skip(17).Take(intLen).ToArray();
			return (int)dataArr[0];
		}
	}
}
