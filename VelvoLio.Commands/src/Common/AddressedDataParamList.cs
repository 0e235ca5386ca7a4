/*
 * Parses a response frame into a list of AddressDataParamListModel records that all share the
 * sequence byte at offset 17. Each following record is four address bytes, a port byte, a count
 * byte, then that many big-endian 16-bit signed codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelvoLio.Interface;
using VelvoLio.Models.ResponseModels;
using VelvoLio.Common;

namespace VelvoLio.Commands.Common
{
	public class AddressedDataParamList : IResponseParser
	{
		private static AddressedDataParamList instance;

		public static AddressedDataParamList Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new AddressedDataParamList();
				}
				return instance;
			}
		}

		public object GetGenericData(byte[] data, Type dataType)
		{
			try
			{
				List<AddressDataParamListModel> paramListModels = new List<AddressDataParamListModel>();
				List<byte> remData = data.Skip(17).ToList();
				int sequence = data[17];
				remData.RemoveRange(0, 1);
				// Reads at least one record and stops when exactly two bytes remain; a malformed
				// frame throws and the method returns null.
				do
				{
					List<byte> address = remData.GetRange(0, 4);
					remData.RemoveRange(0, 4);
					int port = remData[0];
					int count = remData[1];
					remData.RemoveRange(0, 2);
					List<int> paramList = new List<int>();
					for (int i = 0; i < count; i++)
					{
						List<byte> code = remData.GetRange(0, 2);
						// Reversal makes BitConverter read the pair as big-endian on little-endian
						// hardware; bytes 0x01 0x02 give 258.
						code.Reverse();
						Int32 val = BitConverter.ToInt16(code.ToArray(), 0);
						paramList.Add(val);
						remData.RemoveRange(0, 2);
					}
					paramListModels.Add(new AddressDataParamListModel()
					{
						Sequence = sequence,
						Address = address.ToArray(),
						Count = count,
						Port = port,
						ListCode = paramList
					});

				} while (remData.Count != 2);
				return paramListModels;
			}
			catch
			{
				return null;
			}
		}
	}
}
