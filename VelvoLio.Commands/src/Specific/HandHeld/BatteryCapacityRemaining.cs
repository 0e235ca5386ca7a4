/*
 * Reads a float through Utility and casts it to int, which truncates toward zero, so 87.9 becomes
 * 87; any exception yields an empty string.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using System;

namespace VelvoLio.Commands.Specific.HandHeld
{
    public class BatteryCapacityRemaining : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {

            try
            {
                return (int)Utility.Instance.GetFloatFromBytes(data);
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
