/*
 * Returns eight named values holding payload bytes 30 to 37. This is the same trailing character
 * block the full device-info parser reads after the composite address. Each Value is the raw byte,
 * not a char, so callers convert it themselves.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using VelvoLio.Models.ResponseModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelvoLio.Commands.Common
{
    internal class PcbSerialNumber : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            var dataLength = Utility.Instance.GetDataLength(data);
            // The payload must reach byte 37, which needs at least 38 bytes. Shorter input throws
            // IndexOutOfRangeException, which this parser does not catch, so it reaches the
            // caller.
            var dataBytes = data.Skip(17).Take(dataLength).ToArray();

            var rData = new List<AllDeviceInfoModel>()
            {
                new AllDeviceInfoModel { ParameterName = "Char 1",Value = dataBytes[30] },
                new AllDeviceInfoModel { ParameterName = "Char 2", Value = dataBytes[31] },
                new AllDeviceInfoModel { ParameterName = "Char 3", Value = dataBytes[32] },
                new AllDeviceInfoModel { ParameterName = "Char 4", Value = dataBytes[33] },
                new AllDeviceInfoModel { ParameterName = "Char 5", Value = dataBytes[34] },
                new AllDeviceInfoModel { ParameterName = "Char 6", Value = dataBytes[35] },
                new AllDeviceInfoModel { ParameterName = "Char 7", Value = dataBytes[36] },
                new AllDeviceInfoModel { ParameterName = "Char 8", Value = dataBytes[37] },
            };
            return rData.ToArray();
        }
    }
}
