/*
 * Builds a FileImportDetailsModel from one comma-separated ASCII directory entry starting at byte
 * 17; an empty payload gives an empty model, and a wrong field count or any exception gives null.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using VelvoLio.Models.ResponseModels;
using System;
using System.Linq;
using System.Text;

namespace VelvoLio.Commands.Specific.Sonde
{
    public class FileDirectory : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            try
            {
                var numberOfBytes = 0;

                // Byte 15 picks the length source: zero means byte 16 holds the count, otherwise
                // Utility.GetDataLength supplies it.
                if (data[15] == 0)
                {
                    numberOfBytes = data[16];
                }
                else
                {
                    numberOfBytes = Utility.Instance.GetDataLength(data);
                }


                if (numberOfBytes == 0)
                {
                    return new FileImportDetailsModel();
                }

                // Take stops at the array end, so a count beyond the remaining bytes yields a
                // shorter string instead of throwing.
                byte[] asciiBytes = data.Skip(17).Take(numberOfBytes).ToArray();

                string asciiString = Encoding.ASCII.GetString(asciiBytes, 0, asciiBytes.Length);
                Console.WriteLine(asciiString);

                var fileproperties = asciiString.Split(',');

                FileImportDetailsModel file = null;

                // Only exactly four fields build a model; for "A,B,C,1234 bytes" FileSize becomes
                // 1234 from the text before the first space, and a non-numeric size throws into
                // the catch.
                if (fileproperties.Length == 4)
                {
                    file = new FileImportDetailsModel
                    {
                        FileName = fileproperties[0],
                        CreatedDate = fileproperties[1],
                        CreateTime = fileproperties[2],
                        FileSize = int.Parse(fileproperties[3].Split(' ')[0]),
                        FullName = asciiString
                    };
                }

                return file;
            }
            catch (Exception ex)
            {

                return null;
            }

        }
    }
}
