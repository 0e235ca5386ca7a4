/*
 * Returns the integer Utility.GetIntFromBytes reads from the raw response, boxed as object.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using System;

namespace VelvoLio.Commands.Specific.HandHeld
{
    class CurrentDirectory : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Utility.Instance.GetIntFromBytes(data);
        }
    }
}
