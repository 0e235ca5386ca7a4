/*
 * Acts only when frame byte 14 equals 0x13, mapping byte 17 to a status word: 0x80 gives Stable,
 * 0x00 gives Unstable, and anything else gives Error. Other byte-14 values return an empty string.
 */
using VelvoLio.Interface;
using System;

namespace VelvoLio.Commands.Shared
{
    public class CalibrationStatus : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            if (data[14] == 0x13)
            {
                if (BitConverter.ToString(data, 17, 1) == "80")
                {
                    return "Stable";
                }
                else if (BitConverter.ToString(data, 17, 1) == "00")
                {
                    return "Unstable";
                }
                return "Error";
            }
            return string.Empty;
        }
    }
}
