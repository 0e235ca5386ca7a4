/*
 * Returns the float list Utility.GetFloatDataList produces from the whole response, unchanged.
 */
using System;
using VelvoLio.Interface;
using VelvoLio.Common;

namespace VelvoLio.Commands.Specific.OpticalDissolvedOxygen
{
    class Zero : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Utility.Instance.GetFloatDataList(data);
        }
    }
}
