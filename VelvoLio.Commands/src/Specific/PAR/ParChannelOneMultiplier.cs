/*
 * Returns the float Utility.GetFloatFromBytes reads from the response; exceptions reach the
 * caller.
 */
using System;
using VelvoLio.Common;
using VelvoLio.Interface;

namespace VelvoLio.Commands.Specific.PAR
{
    class ParChannelOneMultiplier : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Utility.Instance.GetFloatFromBytes(data);
        }
    }
}
