/*
 * Returns the integer Utility.GetIntFromBytes reads from the response; no exception handling
 * happens here.
 */
using System;
using VelvoLio.Interface;
using VelvoLio.Common;

namespace VelvoLio.Commands.Specific.OpticalDissolvedOxygen
{
    public class MembraneReplacementTime : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Utility.Instance.GetIntFromBytes(data);
        }
    }
}
