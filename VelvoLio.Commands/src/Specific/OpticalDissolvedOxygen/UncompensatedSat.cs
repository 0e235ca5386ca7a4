/*
 * Returns the float Utility.GetFloatFromBytes reads from the response, with no rounding or error
 * handling.
 */
using System;
using VelvoLio.Interface;
using VelvoLio.Common;

namespace VelvoLio.Commands.Specific.OpticalDissolvedOxygen
{
    class UncompensatedSat : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Utility.Instance.GetFloatFromBytes(data);
        }
    }
}
