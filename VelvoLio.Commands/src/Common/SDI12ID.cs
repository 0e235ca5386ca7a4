using System;
using System.Linq;
using System.Text;
using VelvoLio.Common;
using VelvoLio.Interface;

namespace VelvoLio.Commands.Common
{
	public class SDI12ID : IResponseParser
	{
		/// <summary>
		/// Gets the generic data.
		/// </summary>
		/// <returns>The generic data.</returns>
		/// <param name="data">Data.</param>
		public object GetGenericData(byte[] data, Type dataType)
		{
			int intLen = Utility.Instance.GetDataLength(data);
			var dataArr = data.Skip(17).Take(intLen).ToArray();
			// The payload is decoded as UTF-8 and returned as characters, so multibyte sequences
			// yield fewer chars than bytes.
			return Encoding.UTF8.GetString(dataArr).ToCharArray();
		}
	}
}
