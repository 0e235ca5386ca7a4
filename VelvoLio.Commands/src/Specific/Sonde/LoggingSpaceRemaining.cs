/*
 * Rounds Utility's float reading to two decimal places, so 12.3456 becomes 12.35, and returns it
 * boxed.
 */
using System;
using VelvoLio.Common;
using VelvoLio.Interface;

namespace VelvoLio.Commands.Specific.Sonde
{
    public class LoggingSpaceRemaining : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Math.Round(Utility.Instance.GetFloatFromBytes(data), 2); ;
        }
    }
}
