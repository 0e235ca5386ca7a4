/*
 * Returns the float Utility.GetFloatFromBytes reads from the response, with no rounding applied.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using System;

namespace VelvoLio.Commands.Specific.PAR
{
    class ParChannelTwoMultiplier : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Utility.Instance.GetFloatFromBytes(data);
        }
    }
}
