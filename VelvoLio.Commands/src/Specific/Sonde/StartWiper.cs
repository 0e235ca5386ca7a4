/*
 * Ignores the response completely and always returns true, even for null data.
 */
using System;
using VelvoLio.Interface;

namespace VelvoLio.Commands.Specific.Sonde
{
    public class StartWiper : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return true;
        }
    }
}
