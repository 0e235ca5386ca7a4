/*
 * Hands the whole response to Utility.GetIntFromBytes and returns its integer without further
 * checks.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using System;

namespace VelvoLio.Commands.Specific.HandHeld
{
    class DirectoryCount : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Utility.Instance.GetIntFromBytes(data);
        }
    }
}
