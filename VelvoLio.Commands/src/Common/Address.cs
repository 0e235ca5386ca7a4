/*
 * Reads a 32-bit composite address from a response frame. The payload starts at frame byte 17, and
 * payload bytes 26 to 29 become an Int32 in machine byte order.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using VelvoLio.Models.ResponseModels;
using System;
using System.Linq;

namespace VelvoLio.Commands.Common
{
    class Address : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            var dataLegnth = Utility.Instance.GetDataLength(data);

            var addressBytes = data.Skip(17).Take(dataLegnth).ToArray();
            var amount = addressBytes.Skip(26).Take(4);
            return BitConverter.ToInt32(amount.ToArray(), 0);
        }
    }
}
