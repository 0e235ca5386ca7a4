using VelvoLio.Interface;
using System;

namespace VelvoLio.Commands.Shared
{
    /// <summary>
    /// Counts payload bytes equal to 0x01; every other value is skipped.
    /// </summary>
    public class SupportedCalibrationPoints : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            var count = 0;
            // 17 - Starting point of data in data stream
            for (var index = 17 ; index < data.Length - 2; index++) // data.length -2 -> 2is for ignoring the checksum in trailer
            {
                if (data[index] == 0x01)
                {
                    count ++;
                }
            }
            return count;
        }
    }
}
