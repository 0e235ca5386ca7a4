/*
 * Reads the first four payload bytes as two signed 16-bit values in machine byte order and returns
 * them in a two-element int array. On a little-endian host, 0x10, 0x00, 0x20, 0x00 gives {16, 32}.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using VelvoLio.Models.ResponseModels;
using System;
using System.Linq;

namespace VelvoLio.Commands.Common
{
    public class CodeUpdateUpperAddress : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            var dataLegnth = Utility.Instance.GetDataLength(data);

            var addressBytes = data.Skip(17).Take(dataLegnth).ToArray();
            var toReturn = new int[] { BitConverter.ToInt16(new byte[] { addressBytes[0], addressBytes[1] }, 0), BitConverter.ToInt16(new byte[] { addressBytes[2], addressBytes[3] }, 0) };
            return toReturn;
        }
    }
}
