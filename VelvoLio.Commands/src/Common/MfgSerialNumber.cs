/*
 * Forms a nine-character serial string directly from frame bytes 17 to 25: two characters, a check
 * character, then six more, each byte cast to char. Short frames give an empty string rather than
 * an exception.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using VelvoLio.Models.ResponseModels;
using System;

namespace VelvoLio.Commands.Common
{
    public class MfgSerialNumber : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            // You cannot use Data Legnth !!
            if (data.Length < 25)
            {
                return string.Empty;
            }

            try
            {
                // No numeric check is made on the last six characters, unlike the full device-info
                // parser, which returns null when they do not parse.
                var serialNumber = $"{(char)data[17]}{(char)data[18]}";
                char checkCode = (char)data[19];
                var serialNumber2 = $"{(char)data[20]}{(char)data[21]}{(char)data[22]}{(char)data[23]}{(char)data[24]}{(char)data[25]}";
                return $"{serialNumber}{checkCode}{serialNumber2}";
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
