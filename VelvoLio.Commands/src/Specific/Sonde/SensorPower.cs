/*
 * Returns the float list Utility.GetFloatDataList builds from the whole response, one entry per
 * value.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using System;

namespace VelvoLio.Commands.Specific.Sonde
{
    class SensorPower : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Utility.Instance.GetFloatDataList(data);
        }
    }
}
