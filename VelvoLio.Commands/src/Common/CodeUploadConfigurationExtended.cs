/*
 * Decodes payload bytes 0–1 and 2–3 into two signed 16-bit values in machine byte order and
 * returns them as an int array. On a little-endian host, 0x01, 0x00, 0x00, 0x01 gives {1, 256}.
 */
using System;
using System.Linq;
using VelvoLio.Interface;
using VelvoLio.Common;

namespace VelvoLio.Commands.Common
{
    public class CodeUploadConfigurationExtended : IResponseParser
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
