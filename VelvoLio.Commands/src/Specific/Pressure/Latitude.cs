/*
 * Returns the float Utility.GetFloatFromBytes reads from the response; exceptions propagate
 * upward.
 */
using System;
using VelvoLio.Interface;
using VelvoLio.Common;

namespace VelvoLio.Commands.Specific.Pressure
{
    public class Latitude : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Utility.Instance.GetFloatFromBytes(data);
        }
    }
}
