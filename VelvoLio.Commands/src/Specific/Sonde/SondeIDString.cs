/*
 * Copies byte 16's count of bytes from index 17 and decodes them as big-endian UTF-16, so 8 bytes
 * give four characters; if the response is too short, Array.Copy throws and the catch returns an
 * empty string.
 */
using VelvoLio.Interface;
using VelvoLio.Common;
using System;
using System.Linq;
using System.Text;

namespace VelvoLio.Commands.Specific.Sonde
{
    public class SondeIDString : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            try
            {
                //CommandByte+DataLength+ResponseFlag
                byte[] fileNameStartArray = new byte[data[16]];

                //Copy the content of the byte array from given  index.
                Array.Copy(data, 17, fileNameStartArray, 0, (int)data[16]);

                return Encoding.BigEndianUnicode.GetString(fileNameStartArray);
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
