/*
 * Hands the full response to Utility.GetFloatDataList and returns the resulting list of floats
 * unchanged.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using System;

namespace VelvoLio.Commands.Specific.OpticalDissolvedOxygen
{
    class Resolved : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Utility.Instance.GetFloatDataList(data);
        }
    }
}
