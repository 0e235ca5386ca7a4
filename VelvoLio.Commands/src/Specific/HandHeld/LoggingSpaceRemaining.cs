/*
 * Returns Utility.GetFloatFromBytes's float unrounded, unlike the Sonde variant, and lets any
 * exception reach the caller.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using System;

namespace VelvoLio.Commands.Specific.HandHeld
{
    class LoggingSpaceRemaining : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Utility.Instance.GetFloatFromBytes(data);
        }
    }
}
