/*
 * Decodes the frame with Utility's integer list reader instead of the float one and returns that
 * list unchanged.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using VelvoLio.Models;
using System;

namespace VelvoLio.Commands.Shared
{
    internal class TemporaryUserCalValidity : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {

            var list = Utility.Instance.GetIntegerDataList(data);

            return list;

        }
    }
}
