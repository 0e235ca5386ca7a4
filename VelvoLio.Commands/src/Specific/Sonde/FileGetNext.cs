/*
 * Returns a List<byte> of file data with the first 21 bytes and last two dropped, so 30 bytes
 * yield 7; null or 21 bytes or fewer give an empty list.
 */
using VelvoLio.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelvoLio.Commands.Specific.Sonde
{
    public class FileGetNext : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            var fileData = new List<byte>();

            if (data != null && data.Length > 21)
            {
                var fileCatcher = data.Skip(21);
                fileData.AddRange(fileCatcher.Take(fileCatcher.Count() - 2).ToList());
            }

            return fileData;
        }
    }
}
