/*
 * Returns the integer Utility.GetIntFromFourBytes reads from the response, boxed as object.
 */
using System;
using VelvoLio.Common;
using VelvoLio.Interface;

namespace VelvoLio.Commands.Specific.Sonde
{
    public class FileGetStart : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Utility.Instance.GetIntFromFourBytes(data);
        }
    }
}
