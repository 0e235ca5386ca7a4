/*
 * Returns payload bytes 0 and 1 as a short via BitConverter. On a little-endian host 0x34, 0x12
 * gives 0x1234 = 4660, and a payload with fewer than two bytes throws.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using VelvoLio.Models.ResponseModels;
using System;
using System.Linq;

namespace VelvoLio.Commands.Common
{
    public class CodeUploadPacket : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            var dataLegnth = Utility.Instance.GetDataLength(data);

            var addressBytes = data.Skip(17).Take(dataLegnth).ToArray();

            // Address - 16 bits - Hex direction : Low to High
            return BitConverter.ToInt16(addressBytes, 0);
        }
    }
}
