/*
 * Builds a dotted version string from the first six payload bytes, read as three 16-bit values
 * high byte first. The named list is only a staging step, and the method returns just the string.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using VelvoLio.Models.ResponseModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelvoLio.Commands.Common
{
    public class DeviceSWVersion : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            var dataLength = Utility.Instance.GetDataLength(data);
            var dataBytes = data.Skip(17).Take(dataLength).ToArray();
            var rData = new List<AllDeviceInfoModel>()
            {
                new AllDeviceInfoModel { ParameterName = "Major", Value = BitConverter.ToInt16(new byte[] { dataBytes[1], dataBytes[0]}, 0) },
                new AllDeviceInfoModel { ParameterName = "Minor", Value = BitConverter.ToInt16(new byte[] { dataBytes[3], dataBytes[2]}, 0) },
                new AllDeviceInfoModel { ParameterName = "Sub Minor", Value = BitConverter.ToInt16(new byte[] { dataBytes[5], dataBytes[4]}, 0) },
            };
            // Example: payload 00 02 00 0B 00 03 gives 2, 11 and 3, so the result is "2.11.3". A
            // value with its high bit set prints as negative, since ToInt16 is signed.
            var swVersion = string.Empty;
            swVersion = $"{rData[0].Value}";
            swVersion = $"{swVersion}.{rData[1].Value}";
            swVersion = $"{swVersion}.{rData[2].Value}";
            return swVersion;

        }
    }
}
