/*
 * Returns a signed integer via GetIntFromBytes, unlike the HandHeld and Sonde variants'
 * GetUIntFromBytes.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using System;

namespace VelvoLio.Commands.Specific.Hipster
{
    class TimeOrDate : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Utility.Instance.GetIntFromBytes(data);
        }
    }
}
