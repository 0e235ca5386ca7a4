/*
 * Decodes a big-endian UTF-16 ID string into a buffer sized by byte 16, returning an empty string
 * on any failure.
 */
using VelvoLio.Interface;
using System;
using System.Linq;
using System.Text;

namespace VelvoLio.Commands.Specific.Hipster
{
    public class IDString : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            // The copy takes every byte after index 16 except the last two, so a 27-byte response
            // copies 8; if that count exceeds the buffer, Array.Copy throws and the catch returns
            // empty, and if it is smaller the unfilled zero bytes decode as null characters.
            try
            {
                //CommandByte+DataLength+ResponseFlag
                byte[] fileNameStartArray = new byte[data[16]];

                //Copy the content of the byte array from given  index.
                Array.Copy(data, 17, fileNameStartArray, 0, data.Length - 19);

                return Encoding.BigEndianUnicode.GetString(fileNameStartArray);
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
