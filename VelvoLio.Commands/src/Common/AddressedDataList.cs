/*
 * Parses a response frame into an AddressDataListModel: byte 17 is the sequence number, bytes
 * 18–21 are the raw timestamp, and the remaining bytes go to the shared float decoder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelvoLio.Common;
using VelvoLio.Interface;
using VelvoLio.Models.ResponseModels;

namespace VelvoLio.Commands.Common
{
	public class AddressedDataList : IResponseParser
	{
		private static AddressedDataList instance;

		public static AddressedDataList Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new AddressedDataList();
				}

				return instance;
			}
		}

		public bool IsBusy { get; set; }

		public object GetGenericData(byte[] data, Type dataType)
		{
			try
			{
				int sequence = data[17];
				byte[] time = new byte[] { data[18], data[19], data[20], data[21] };
				List<byte> remData = data.ToList();
				// Drops the sequence and timestamp bytes, so the float decoder receives header
				// bytes 0–16 followed directly by the payload.
				remData.RemoveRange(17, 5);
				List<float> floatDataList = Utility.Instance.GetFloatDataList(remData.ToArray());
				return new AddressDataListModel()
				{
					DateTimeStamp = time,
					Sequence = sequence,
					ListData = floatDataList
				};
			}
			catch
			{
				// Any exception, such as a frame shorter than 22 bytes, returns null.
				return null;
			}
		}
	}
}
