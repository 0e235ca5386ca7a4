/*
 * Returns the float Utility.GetFloatFromBytes reads from the response; exceptions reach the
 * caller.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using System;

namespace VelvoLio.Commands.Specific.Sonde
{
    class AdaptiveLoggingDuration : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Utility.Instance.GetFloatFromBytes(data);
        }
    }
}
