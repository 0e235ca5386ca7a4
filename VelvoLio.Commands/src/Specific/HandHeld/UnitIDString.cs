/*
 * Decodes bytes 17 to 20 as little-endian UTF-16, giving two characters; a response shorter than
 * 21 bytes throws IndexOutOfRangeException.
 */
using VelvoLio.Interface;
using System;
using System.Text;

namespace VelvoLio.Commands.Specific.HandHeld
{
    class UnitIDString : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Encoding.Unicode.GetString(new byte[] {data[17],data[18],data[19],data[20] }) ;
        }
    }

}
