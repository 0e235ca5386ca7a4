/*
 * Turns raw YSIP frames into packet objects, and wraps an address, variable and payload into a
 * command object, using an empty list when data is null.
 */
using System.Collections.Generic;
using System.Linq;
using VelvoLio.Models.Domain.Common;

namespace VelvoLio.Common
{
	public static class YSIPUtility
	{
		#region YSIP Packet

		public static YSIPPacket GetYSIPPacketInfo(byte[] bytes, byte[] response)
		{
			// Fixed offsets: address from bytes 3 to 6, measurement from 12 to 13, variable at 14;
			// fewer than 15 bytes makes First throw.
			YSIPPacket ysipPacket = new YSIPPacket
			{
				DeviceMeasurement = bytes.Skip(12).Take(2).ToArray(),
				Variable = bytes.Skip(14).Take(1).First(),
				DestinationAddress = bytes.Skip(3).Take(4).ToArray(),
			};

			//Extract Data from Response Command Input.
			if (response != null && response.Length > 19)
			{
				// Strips 17 leading and 2 trailing bytes; for example, a 25-byte response gives 6
				// data bytes.
				ysipPacket.Data = response.Skip(17).Take(response.Length - 19).ToArray();
			}

			return ysipPacket;
		}

		#endregion
		#region YSIP Command

		public static YSIPCommandInfo PrepareYSIPCommand(byte[] destinationAddress, int variable, byte[] data)
		{
			YSIPCommandInfo YsipCommand = new YSIPCommandInfo();
			YsipCommand.Variable = variable;
			if (data != null)
			{
				YsipCommand.Data = data.ToList();
			}
			else {
				YsipCommand.Data = new List<byte>();
			}
			YsipCommand.DestinationAddress = destinationAddress;
			return YsipCommand;
		}

		#endregion
	}
}
