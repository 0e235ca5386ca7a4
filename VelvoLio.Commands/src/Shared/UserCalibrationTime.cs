/*
 * Holds two parsers that each read the first four payload bytes as one integer through
 * ToIntFromBigEndian. UserPolynomialCalibrationTime treats that integer as seconds since the Unix
 * epoch and returns a DateTime, while UserCalibrationTime returns it as a float.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using System;
using System.Linq;

namespace VelvoLio.Commands.Shared
{
    public class UserPolynomialCalibrationTime : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var dataLength = Utility.Instance.GetDataLength(data);

            // An empty payload returns a bare object rather than a DateTime, so callers must check
            // the type.
            if (dataLength == 0)
              return new object();
            
            var dataBytes = data.Skip(17).Take(dataLength).ToArray();

            var millis = new byte[] { dataBytes[0], dataBytes[1], dataBytes[2], dataBytes[3]}.AsEnumerable().ToIntFromBigEndian();

            // The integer is added as seconds, so 86400 gives midnight UTC one day after the
            // epoch.
            return unixEpoch.AddSeconds(millis);
        }
    }
    public class UserCalibrationTime : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {            
            var dataLength = Utility.Instance.GetDataLength(data);
            var dataBytes = data.Skip(17).Take(dataLength).ToArray();

            // A float holds integers exactly only up to 2^24, so larger counts are rounded.
            return (float)(new byte[] { dataBytes[0], dataBytes[1], dataBytes[2], dataBytes[3] }.AsEnumerable().ToIntFromBigEndian());
        }
    }
}
