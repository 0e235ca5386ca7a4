/*
 * Returns the float list Utility.GetFloatDataList builds from the whole response, without
 * inspecting the bytes here.
 */
using System;
using VelvoLio.Interface;
using VelvoLio.Common;

namespace VelvoLio.Commands.Specific.OpticalDissolvedOxygen
{
    public class InstantaneousRaw : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Utility.Instance.GetFloatDataList(data);
        }
    }
}
