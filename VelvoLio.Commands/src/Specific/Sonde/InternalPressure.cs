/*
 * Returns the float Utility.GetFloatFromBytes reads from the response; exceptions reach the
 * caller.
 */
using VelvoLio.Interface;
using VelvoLio.Common;
using System;

namespace VelvoLio.Commands.Specific.Sonde
{
    class InternalPressure : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Utility.Instance.GetFloatFromBytes(data);
        }
    }
}
