/*
 * Returns byte 17 cast to a char whose code equals that byte value.
 */
using System;
using VelvoLio.Interface;

namespace VelvoLio.Commands.Specific.Sonde
{
    public class WiperStatus : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return (char)data[17];
        }
    }
}
