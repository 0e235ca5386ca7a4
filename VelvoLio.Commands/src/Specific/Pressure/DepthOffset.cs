/*
 * Returns the float Utility.GetFloatFromBytes reads from the response, boxed as object.
 */
using VelvoLio.Interface;
using VelvoLio.Common;
using System;

namespace VelvoLio.Commands.Specific.Pressure
{
    public class DepthOffset : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Utility.Instance.GetFloatFromBytes(data);
        }
    }
}
