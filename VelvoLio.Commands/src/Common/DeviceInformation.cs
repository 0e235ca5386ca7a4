/*
 * Returns the identification block of a device-info payload as an array of four named values.
 * Three are 16-bit fields from bytes 0–5, each read high byte first, and the fourth is the single
 * byte 6, labelled Ports.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using VelvoLio.Models.ResponseModels;
using System;
using System.Collections.Generic;
using System.Linq;


namespace VelvoLio.Commands.Common
{
    class DeviceInformation : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            var dataLength = Utility.Instance.GetDataLength(data);
            // Example: payload bytes 00 05 00 0A 00 01 04 give Product 5, Model 10, SubModel 1 and
            // Ports 4. Fewer than seven payload bytes throws.
            var dataBytes = data.Skip(17).Take(dataLength).ToArray();
            var rData = new List<AllDeviceInfoModel>()
            {
                new AllDeviceInfoModel { ParameterName = "Product", Value = BitConverter.ToInt16(new byte[] { dataBytes[1], dataBytes[0] }, 0) },
                new AllDeviceInfoModel { ParameterName = "Model", Value = BitConverter.ToInt16(new byte[] { dataBytes[3], dataBytes[2] }, 0)},
                new AllDeviceInfoModel { ParameterName = "SubModel", Value = BitConverter.ToInt16(new byte[] { dataBytes[5], dataBytes[4] }, 0) },
                new AllDeviceInfoModel { ParameterName = "Ports", Value = dataBytes[6] },
            };

            return rData.ToArray();
        }
    }
}
