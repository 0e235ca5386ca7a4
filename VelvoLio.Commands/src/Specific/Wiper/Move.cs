/*
 * Returns the raw byte at index 17, boxed; shorter responses throw.
 */
using System;
using VelvoLio.Interface;

namespace VelvoLio.Commands.Specific.Wiper
{
    public class Move : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return data[17];
        }
    }
}
