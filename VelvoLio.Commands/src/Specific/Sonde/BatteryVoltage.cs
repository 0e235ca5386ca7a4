/*
 * Returns the float Utility.GetFloatFromBytes reads from the response; no error handling here.
 */
using System;
using VelvoLio.Common;
using VelvoLio.Interface;

namespace VelvoLio.Commands.Specific.Sonde
{
    class BatteryVoltage : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Utility.Instance.GetFloatFromBytes(data);
        }
    }
}
