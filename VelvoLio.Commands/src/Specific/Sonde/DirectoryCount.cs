/*
 * Returns the integer Utility.GetIntFromBytes reads from the response, boxed as object.
 */
using VelvoLio.Interface;
using VelvoLio.Common;
using System;

namespace VelvoLio.Commands.Specific.Sonde
{
    class DirectoryCount : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Utility.Instance.GetIntFromBytes(data);
        }
    }
}
