/*
 * Declares no interface; its GetGenericData returns Utility.GetFloatFromBytes's reading of the
 * response.
 */
using System;
using VelvoLio.Common;
using VelvoLio.Interface;

namespace VelvoLio.Commands.Specific.Sonde
{
    public class AveragingInterval
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Utility.Instance.GetFloatFromBytes(data);
        }
    }
}
