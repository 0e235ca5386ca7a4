/*
 * Returns whatever Utility.Instance.GetFloatDataList produces for the frame; no parsing or
 * validation happens here.
 */
using VelvoLio.Interface;
using System;
using VelvoLio.Common;

namespace VelvoLio.Commands.Shared
{
    public class TemporaryUserCalCoefficients : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            var list = Utility.Instance.GetFloatDataList(data);
            return list;
        }
    }
}
