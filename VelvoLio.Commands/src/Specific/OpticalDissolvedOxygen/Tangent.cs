/*
 * Returns the single float Utility.GetFloatFromBytes reads from the response; exceptions propagate
 * to the caller.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using System;

namespace VelvoLio.Commands.Specific.OpticalDissolvedOxygen
{
    class Tangent : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Utility.Instance.GetFloatFromBytes(data);
        }
    }
}
