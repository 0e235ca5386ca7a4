/*
 * Returns byte 17 as a boxed byte, not a char like the Sonde variant.
 */
using System;
using VelvoLio.Interface;

namespace VelvoLio.Commands.Specific.Wiper
{
    class WiperStatus : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return data[17];
        }
    }
}
