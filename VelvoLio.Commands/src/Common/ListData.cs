/*
 * Parses a response by passing the whole frame to Utility's float data list reader.
 */
using System;
using VelvoLio.Common;
using VelvoLio.Interface;

namespace VelvoLio.Commands.Common
{
	public class ListData : IResponseParser
	{
		public object GetGenericData(byte[] data, Type dataType)
		{
			return Utility.Instance.GetFloatDataList(data);
		}
	}
}
