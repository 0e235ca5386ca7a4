/*
 * Returns the unsigned integer Utility.GetUIntFromBytes reads from the response, boxed as object.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using System;

namespace VelvoLio.Commands.Specific.Sonde
{
    public class TimeOrDate : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Utility.Instance.GetUIntFromBytes(data);
        }

    }
}
