/*
 * Returns the float Utility.GetFloatFromBytes reads from the response, boxed as object.
 */
using System;
using VelvoLio.Common;
using VelvoLio.Interface;

namespace VelvoLio.Commands.Specific.Sonde
{
    class BatteryLife : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Utility.Instance.GetFloatFromBytes(data);
        }
    }
}
