/*
 * Returns true when frame byte 18 is nonzero and false when it is zero; byte 17 is not read.
 */
using VelvoLio.Interface;
using System;

namespace VelvoLio.Commands.Common
{
    public class TemporarilyDisableAveragingMode : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Convert.ToBoolean(Convert.ToInt32(data[18]));
        }
    }
}
