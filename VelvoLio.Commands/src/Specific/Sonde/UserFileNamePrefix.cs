/*
 * Decodes up to byte 16's count of ASCII bytes from index 17; Take stops at the array end, so a
 * short response yields a shorter string.
 */
using VelvoLio.Interface;
using VelvoLio.Common;
using System;
using System.Linq;
using System.Text;

namespace VelvoLio.Commands.Specific.Sonde
{
    public class UserFileNamePrefix : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            var numberOfBytes = data[16];
            byte[] asciiBytes = data.Skip(17).Take(numberOfBytes).ToArray();

            return Encoding.ASCII.GetString(asciiBytes, 0, asciiBytes.Length);
        }
    }
}
