/*
 * Returns the byte at index 17 of the response, boxed as a byte.
 */
using System;
using VelvoLio.Interface;

namespace VelvoLio.Commands.Specific.Pressure
{
    public class DucerMounting : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return data[17];
        }
    }
}
