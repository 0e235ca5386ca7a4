/*
 * Returns the 16-bit unsigned value GetU16FromByteArray reads from the response, without further
 * checks.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using System;

namespace VelvoLio.Commands.Specific.SOADCP
{
    class ModbusMode : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Utility.Instance.GetU16FromByteArray(data);
        }
    }
}
