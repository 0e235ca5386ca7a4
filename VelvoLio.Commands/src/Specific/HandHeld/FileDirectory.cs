/*
 * Returns the integer Utility.GetIntFromBytes extracts from the response; exceptions from that
 * call reach the caller.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using VelvoLio.Models.ResponseModels;
using System;

namespace VelvoLio.Commands.Specific.HandHeld
{
    class FileDirectory : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Utility.Instance.GetIntFromBytes(data);
        }
    }
}
