/*
 * Keeps one shared destination address that RequestHandler puts into a request when no address is
 * passed. SetDestinationAddress replaces it, using four zero bytes when the measurement is zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelvoLio.Models.ResponseModels;

namespace VelvoLio.Handlers
{
	public class AddressHandler
	{
		private static AddressHandler instance;
		public static AddressHandler Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new AddressHandler();
				}

				return instance;
			}
		}

		public List<byte[]> DestinationAddressCollection { get; set; }

		public void SetDestinationAddress(int deviceMeasurement, List<AddressDataParamListModel> deviceTypeCodeList = null)
		{
			if(deviceMeasurement == 0)
			{
				DestinationAddress = new byte[4];
				return;
			}
			// Takes the Address of the first entry whose ListCode contains the measurement; for
			// example, measurement 5 matches an entry listing 3 and 5.
			var deviceType = deviceTypeCodeList.Where(data => data.ListCode.Contains(deviceMeasurement)).Select(data => data.Address).FirstOrDefault();
			DestinationAddress = deviceType;
		}

		public byte[] DestinationAddress { get; set; } = new byte[4];
	}
}
