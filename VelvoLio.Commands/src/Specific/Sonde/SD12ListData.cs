/*
 * Returns the float list Utility.GetFloatDataList builds from the whole response, unchanged.
 */
using System;
using VelvoLio.Interface;
using VelvoLio.Common;

namespace VelvoLio.Commands.Specific.Sonde
{
    class SD12ListData : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Utility.Instance.GetFloatDataList(data);
        }
    }
}
