/*
 * Splits the frame, from byte 17, into three-byte records of a port byte and a 16-bit code read
 * high byte first, and returns them as a list.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using VelvoLio.Models.ResponseModels;
using System;
using System.Collections.Generic;

namespace VelvoLio.Commands.Common
{
    public class DataListParameters : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {          
            var dataLength = Utility.Instance.GetDataLength(data);

            var Parameters = new List<DataListParametersModel>();
            // The bound ignores the payload length and stops while at least three bytes remain.
            // For example, a 26-byte frame yields records at 17 and 20 only.
            for (var i = 17; i < data.Length - 3; i += 3)
            {
                Parameters.Add(new DataListParametersModel() { Port = data[i], Code = BitConverter.ToInt16(new byte[] { data[i + 2], data[i + 1] }, 0) });

            }

            return Parameters;
        }
    }
}
