/*
 * Returns frame byte 18 as a byte, skipping byte 17; a frame shorter than 19 bytes throws
 * IndexOutOfRangeException.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using VelvoLio.Models;
using System;

namespace VelvoLio.Commands.Shared
{
    public class RawDataCode : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            var temp = data[18]; // Byte
            return temp;
        }
    }
}
