/*
 * Returns the integer Utility.GetIntFromBytes reads from the response, with no error handling
 * here.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using System;

namespace VelvoLio.Commands.Specific.HandHeld
{
    class LanguageVersion : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Utility.Instance.GetIntFromBytes(data);
        }
    }
}
