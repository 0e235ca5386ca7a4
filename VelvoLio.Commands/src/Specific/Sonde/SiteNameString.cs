/*
 * Decodes byte 16's count of bytes from index 17 as big-endian UTF-16, two bytes per character, so
 * 10 bytes give five; a response shorter than 17 plus that count throws.
 */
using VelvoLio.Interface;
using VelvoLio.Common;
using System;
using System.Linq;
using System.Text;

namespace VelvoLio.Commands.Specific.Sonde
{
    public class SiteNameString : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            //CommandByte+DataLength+ResponseFlag
            byte[] fileNameStartArray = new byte[data[16]];

            //Copy the content of the byte array from given  index.
            Array.Copy(data, 17, fileNameStartArray, 0, (int)data[16]);

            return Encoding.BigEndianUnicode.GetString(fileNameStartArray);

        }
    }
}
