/*
 * Turns a full device-information response into a list of named values and appends a combined
 * serial-number entry. The payload starts at frame byte 17 and is read at fixed offsets: 16-bit
 * fields from byte pairs, single bytes as they are, bytes 17 to 25 and 30 to 37 as character
 * codes, and bytes 26 to 29 as the composite address. Any parse failure yields null rather than a
 * partial list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelvoLio.Common;
using VelvoLio.Interface;
using VelvoLio.Models.ResponseModels;

namespace VelvoLio.Commands.Common
{
    public class AllDeviceInfo : IResponseParser
    {

        public object GetGenericData(byte[] data, Type dataType)
        {
            // Index errors and conversion failures anywhere below land in the catch and become
            // null, so callers must treat null as an unreadable response.
            try
            {
                var dataLength = Utility.Instance.GetDataLength(data);
                // Offsets below index this payload copy, so payload byte 0 is frame byte 17. Each
                // 16-bit field reverses its two bytes before BitConverter.ToInt16, which on a
                // little-endian host then reads them high byte first: payload bytes 0x01, 0x02
                // give 0x0102 = 258. A payload under 38 bytes throws while the list is built.
                var dataBytes = data.Skip(17).Take(dataLength).ToArray();
                // List
                var rData = new List<AllDeviceInfoModel>()
                {
                    new AllDeviceInfoModel { ParameterName = "Product", Value = BitConverter.ToInt16(new byte[] { dataBytes[1], dataBytes[0] }, 0) },
                    new AllDeviceInfoModel { ParameterName = "Model", Value = BitConverter.ToInt16(new byte[] { dataBytes[3], dataBytes[2] }, 0)},
                    new AllDeviceInfoModel { ParameterName = "SubModel", Value = BitConverter.ToInt16(new byte[] { dataBytes[5], dataBytes[4] }, 0) },
                    new AllDeviceInfoModel { ParameterName = "Ports", Value = dataBytes[6] },
                    new AllDeviceInfoModel { ParameterName = "Major", Value = BitConverter.ToInt16(new byte[] { dataBytes[8], dataBytes[7] }, 0) },
                    new AllDeviceInfoModel { ParameterName = "Minor", Value = BitConverter.ToInt16(new byte[] { dataBytes[10], dataBytes[9] }, 0) },
                    new AllDeviceInfoModel { ParameterName = "Sub Minor", Value = BitConverter.ToInt16(new byte[] { dataBytes[12], dataBytes[11] }, 0) },
                    new AllDeviceInfoModel { ParameterName = "Major", Value = BitConverter.ToInt16(new byte[] { dataBytes[14], dataBytes[13] }, 0) },
                    new AllDeviceInfoModel { ParameterName = "Minor", Value = BitConverter.ToInt16(new byte[] { dataBytes[16], dataBytes[15] }, 0) },
                    new AllDeviceInfoModel { ParameterName = "Char 1",Value = dataBytes[17] },
                    new AllDeviceInfoModel { ParameterName = "Char 2", Value = dataBytes[18] },
                    new AllDeviceInfoModel { ParameterName = "Char 3", Value = dataBytes[19] },
                    new AllDeviceInfoModel { ParameterName = "Char 4", Value = dataBytes[20] },
                    new AllDeviceInfoModel { ParameterName = "Char 5", Value = dataBytes[21] },
                    new AllDeviceInfoModel { ParameterName = "Char 6", Value = dataBytes[22] },
                    new AllDeviceInfoModel { ParameterName = "Char 7", Value = dataBytes[23] },
                    new AllDeviceInfoModel { ParameterName = "Char 8", Value = dataBytes[24] },
                    new AllDeviceInfoModel { ParameterName = "Char 9", Value = dataBytes[25] },
                    // Address
                    new AllDeviceInfoModel { ParameterName = "Composite Address",ParameterValue = dataBytes.Skip(26).Take(4).ToArray(),
                                                Value = BitConverter.ToInt32(dataBytes.Skip(26).Take(4).ToArray(),0)},
                    // Serial Number
                    new AllDeviceInfoModel { ParameterName = "Char 1", Value = dataBytes[30] },
                    new AllDeviceInfoModel { ParameterName = "Char 2", Value = dataBytes[31] },
                    new AllDeviceInfoModel { ParameterName = "Char 3", Value = dataBytes[32] },
                    new AllDeviceInfoModel { ParameterName = "Char 4", Value = dataBytes[33] },
                    new AllDeviceInfoModel { ParameterName = "Char 5", Value = dataBytes[34] },
                    new AllDeviceInfoModel { ParameterName = "Char 6", Value = dataBytes[35] },
                    new AllDeviceInfoModel { ParameterName = "Char 7", Value = dataBytes[36] },
                    new AllDeviceInfoModel { ParameterName = "Char 8", Value = dataBytes[37] }
                };

                // The nine bytes 17 to 25 already listed as characters are reassembled here: two
                // leading characters, one check character, then six that must form a number.
                var serialNumber = $"{(char)dataBytes[17]}{(char)dataBytes[18]}";
                char checkCode = (char)dataBytes[19];
                var serialNumber2 = $"{(char)dataBytes[20]}{(char)dataBytes[21]}{(char)dataBytes[22]}{(char)dataBytes[23]}{(char)dataBytes[24]}{(char)dataBytes[25]}";
                var test = 0;
                // int.TryParse decides whether the serial entry is added; if the six characters do
                // not parse, the list read above is discarded and null is returned. Example:
                // characters A, B, 7, 0, 0, 1, 2, 3, 4 give "AB7001234".
                if (int.TryParse(serialNumber2, out test))
                {
                    var serNumber = $"{serialNumber}{checkCode}{serialNumber2}";
                    rData.Add(new AllDeviceInfoModel { ParameterName = "SerialNumber", SerialNumber = serNumber });
                }
                else
                {
                    return null;
                }

                return rData;
            }
            catch
            {
                return null;
            }
        }
    }
}
