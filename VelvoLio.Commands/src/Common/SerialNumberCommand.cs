using System;
using System.Linq;
using VelvoLio.Common;
using VelvoLio.Interface;

namespace VelvoLio.Commands.Common
{
	/// <summary>
	/// Serial number command.
	/// </summary>
	public class SerialNumberCommand : IResponseParser
	{
		public object GetGenericData(byte[] data, System.Type dataType)
		{
			return null;
		}

		/// <summary>
		/// Gets the double data.
		/// </summary>
		/// <returns>The double.</returns>
		/// <param name="data">Data.</param>
		public double GetDouble(byte[] data)
		{
			int intLen = Utility.Instance.GetDataLength(data);
			var dataArr = data.Skip(17).Take(intLen).ToArray();
			// Reads the first eight payload bytes in host byte order; fewer than eight throws.
			return BitConverter.ToDouble(dataArr, 0);
		}
	}
}
