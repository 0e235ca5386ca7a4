/*
 * Reads the first four payload bytes, past the 17-byte offset, as one float through
 * ToFloatFromBigEndian. A payload under four bytes throws IndexOutOfRangeException.
 */
using VelvoLio.Interface;
using System;
using System.Linq;
using VelvoLio.Common;

namespace VelvoLio.Commands.Shared
{
    public class SelectedReferenceTemperature : IResponseParser
    {
              public object GetGenericData(byte[] data, Type dataType)
        {
            var dataLength = Utility.Instance.GetDataLength(data);            
            var dataBytes = data.Skip(17).Take(dataLength).ToArray();

            return new byte[] { dataBytes[0], dataBytes[1], dataBytes[2], dataBytes[3]}.AsEnumerable().ToFloatFromBigEndian();
        }
    }
}
