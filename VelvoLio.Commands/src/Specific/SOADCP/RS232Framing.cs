/*
 * Returns two GetU32FromByteArray readings as a uint array: one from the response, one from a list
 * copy with bytes 17 to 20 removed, shifting later bytes down four.
 */
using System;
using System.Linq;
using VelvoLio.Common;
using VelvoLio.Interface;

namespace VelvoLio.Commands.Specific.SOADCP
{
    class RS232Framing : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
           var baudrate = Utility.Instance.GetU32FromByteArray(data);
            var rawData = data.ToList();
            rawData.RemoveRange(17, 4);
            var stopParity= Utility.Instance.GetU32FromByteArray(rawData.ToArray());
            return new uint[] { baudrate, stopParity };
        }
    }
}
