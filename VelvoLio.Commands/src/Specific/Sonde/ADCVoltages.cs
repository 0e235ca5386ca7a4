/*
 * Returns the float list Utility.GetFloatDataList builds from the whole response, unchanged.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using System;
namespace VelvoLio.Commands.Specific.Sonde
{
    class ADCVoltages : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
           

            return Utility.Instance.GetFloatDataList(data);
        }
    }
}
