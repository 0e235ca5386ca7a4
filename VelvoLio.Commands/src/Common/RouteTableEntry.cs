using System;
using VelvoLio.Common;
using VelvoLio.Interface;

namespace VelvoLio.Commands.Common
{
	public class RouteTableEntry : IResponseParser
	{
		/// <summary>
		/// Gets the generic data.
		/// </summary>
		/// <returns>The generic data.</returns>
		/// <param name="data">Data.</param>
		public object GetGenericData(byte[] data, Type dataType)
		{
			// The single entry is decoded entirely by the shared utility.
			return Utility.Instance.GetRouteTableEntry(data);
		}
	}
}
