/*
 * Picks two 16-bit fields from payload bytes 13–14 and 15–16, each read high byte first, and
 * returns them as a two-element array of named values. These are the same offsets the full
 * device-info parser labels with its second Major and Minor.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using VelvoLio.Models.ResponseModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelvoLio.Commands.Common
{
    class DeviceHWVersion : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            var dataLength = Utility.Instance.GetDataLength(data);
            // A payload shorter than 17 bytes throws IndexOutOfRangeException, and nothing here
            // catches it.
            var dataBytes = data.Skip(17).Take(dataLength).ToArray();
            var rData = new List<AllDeviceInfoModel>()
            {
                new AllDeviceInfoModel { ParameterName = "Major", Value = BitConverter.ToInt16(new byte[] { dataBytes[14], dataBytes[13] }, 0) },
                new AllDeviceInfoModel { ParameterName = "Minor", Value = BitConverter.ToInt16(new byte[] { dataBytes[16], dataBytes[15] }, 0) },
            };
            return rData.ToArray();
        }
    }
}
