/*
 * Decodes a device info response into an array of doubles. It always reads three 16-bit values and
 * one byte from the payload. When a flag in the frame header equals 1, it then appends further
 * 16-bit, byte and 32-bit fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelvoLio.Common;
using VelvoLio.Interface;

namespace VelvoLio.Commands.Common
{
	/// <summary>
	/// Device info command.
	/// </summary>
	public class DeviceInfoCommand : IResponseParser
	{
		/// <summary>
		/// Gets the generic data.
		/// </summary>
		/// <returns>The generic data.</returns>
		/// <param name="data">Data.</param>
		public object GetGenericData(byte[] data, Type dataType)
		{
			int intLen = Utility.Instance.GetDataLength(data);
			// The payload starts at frame offset 17 and spans the length Utility reports.
			var dataArr = data.Skip(17).Take(intLen).ToArray();
			// Frame bytes 11 to 14 are reversed before BitConverter reads them, so on a
			// little-endian machine the flag is read as big-endian.
			var value = data.Skip(11).Take(4).Reverse().ToArray();
			int ext_info = BitConverter.ToInt32(value, 0);
			List<double> deviceInfoParams = new List<double>();
			// Each 16-bit field is read big-endian by swapping its two bytes, so payload bytes
			// 0x01 0x02 give 258.
			deviceInfoParams.Add(BitConverter.ToInt16(new byte[] { dataArr[1], dataArr[0] }, 0));
			deviceInfoParams.Add(BitConverter.ToInt16(new byte[] { dataArr[3], dataArr[2] }, 0));
			deviceInfoParams.Add(BitConverter.ToInt16(new byte[] { dataArr[5], dataArr[4] }, 0));
			deviceInfoParams.Add(dataArr[6]);
			// With the flag set, the payload must hold at least 38 bytes or indexing throws, and
			// the result has 27 values instead of 4.
			if (ext_info == 1)
			{
				deviceInfoParams.Add(BitConverter.ToInt16(new byte[] { dataArr[8], dataArr[7] }, 0));
				deviceInfoParams.Add(BitConverter.ToInt16(new byte[] { dataArr[10], dataArr[9] }, 0));
				deviceInfoParams.Add(BitConverter.ToInt16(new byte[] { dataArr[12], dataArr[11] }, 0));
				deviceInfoParams.Add(BitConverter.ToInt16(new byte[] { dataArr[14], dataArr[13] }, 0));
				deviceInfoParams.Add(BitConverter.ToInt16(new byte[] { dataArr[16], dataArr[15] }, 0));
				deviceInfoParams.Add(dataArr[17]);
				deviceInfoParams.Add(dataArr[18]);
				deviceInfoParams.Add(dataArr[19]);
				deviceInfoParams.Add(dataArr[20]);
				deviceInfoParams.Add(dataArr[21]);
				deviceInfoParams.Add(dataArr[22]);
				deviceInfoParams.Add(dataArr[23]);
				deviceInfoParams.Add(dataArr[24]);
				deviceInfoParams.Add(dataArr[25]);
				// Payload bytes 26 to 29 form one big-endian 32-bit value.
				var roll = dataArr.Skip(26).Take(4).Reverse().ToArray();
				deviceInfoParams.Add(BitConverter.ToInt32(roll, 0));
				deviceInfoParams.Add(dataArr[30]);
				deviceInfoParams.Add(dataArr[31]);
				deviceInfoParams.Add(dataArr[32]);
				deviceInfoParams.Add(dataArr[33]);
				deviceInfoParams.Add(dataArr[34]);
				deviceInfoParams.Add(dataArr[35]);
				deviceInfoParams.Add(dataArr[36]);
				deviceInfoParams.Add(dataArr[37]);
			}
			return deviceInfoParams.ToArray();
		}
	}
}
