/*
 * Returns only the byte at index 17, boxed; shorter input throws IndexOutOfRangeException.
 */
using System;
using VelvoLio.Interface;

namespace VelvoLio.Commands.Specific.Hipster
{
    public class GPSChipPower : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return data[17];
        }
    }
}
