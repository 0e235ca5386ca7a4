/*
 * Decodes the payload into route table entries. Each entry is a ten-byte record, the first
 * starting at frame offset 17, and the entries are returned as an array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelvoLio.Common;
using VelvoLio.Interface;
using VelvoLio.Models.ResponseModels;

namespace VelvoLio.Commands.Common
{
	public class RouteTable : IResponseParser
	{
		public object GetGenericData(byte[] data, Type dataType)
		{
			int intLen = Utility.Instance.GetDataLength(data);

			List<RouteTableEntryModel> routeTableEntries = new List<RouteTableEntryModel>();
			int i = 0;
			// Only whole records count, so a 25-byte payload gives two entries and its last five
			// bytes are ignored.
			for (int j = 0; j < intLen / 10; j++)
			{
				RouteTableEntryModel routeTableEntry = new RouteTableEntryModel();
				// Within a record, bytes 0 to 3 hold the address and bytes 4 to 7 the parent, both
				// big-endian, and i advances by 10 per record.
				routeTableEntry.Address = new byte[] { data[17 + i], data[18 + i], data[19 + i], data[20 + i] }.ToIntFromBigEndian();
				routeTableEntry.ParentAddress = new byte[] { data[21 + i], data[22 + i], data[23 + i], data[24 + i] }.ToIntFromBigEndian();
				routeTableEntry.Port = data[25 + i];
				routeTableEntry.Hops = data[26 + i];
				routeTableEntries.Add(routeTableEntry);

				i += 10;
			}
			return routeTableEntries.ToArray();
		}
	}
}
