/*
 * Decodes an ASCII serial from index 17 into a buffer sized by byte 16, copying all but the last
 * two bytes; a larger copy count throws.
 */
using VelvoLio.Interface;
using VelvoLio.Common;
using System;
using System.Text;

namespace VelvoLio.Commands.Specific.OpticalDissolvedOxygen
{
    public class MembraneSerialNumber : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            var dataBytes = data[16];
            byte[] bytes = new byte[dataBytes];
            Array.Copy(data, 17, bytes, 0, data.Length - 19);
            return Encoding.ASCII.GetString(bytes);
        }
    }
}
