/*
 * Returns frame byte 17, the first payload byte, widened to int, with no length check.
 */
using VelvoLio.Interface;
using System;

namespace VelvoLio.Commands.Common
{
    public class AveragingMode : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return (int)data[17];
        }
    }
}
