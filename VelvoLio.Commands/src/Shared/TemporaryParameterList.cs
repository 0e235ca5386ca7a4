/*
 * Builds port-and-code records from the payload with the same three-pass counter walk as the
 * extended data-list parser, but returns only the record list. Payload byte 0 is never read and is
 * not reported.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using VelvoLio.Models.ResponseModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelvoLio.Commands.Shared
{
    public class TemporaryParameterList : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            var dataLength = Utility.Instance.GetDataLength(data);
            var dataBytes = data.Skip(17).Take(dataLength).ToArray();

            var Parameters = new List<DataListParametersModel>();
            // counter cycles from 1 to 3. The first pass of each cycle adds nothing, the next two
            // add one byte each to the code, and the third also supplies Port before counter and
            // the byte buffer reset.
            var counter = 0;

            var bytes = new List<byte>();
            // The bound i < Length - 1 keeps the last payload byte out of every record.
            for (var i = 1; i < dataBytes.Length - 1; i += 3)
            {
                counter++;
                if (counter != 1) // To avoid Sequence Number
                {
                    // Code bytes are read from the payload.
                    bytes.Add(dataBytes[i]);
                }
                if (counter == 3)
                {
                    Parameters.Add(new DataListParametersModel() { Port = dataBytes[i], Code = bytes.AsEnumerable().ToIntFromBigEndian() });
                    counter = 0;
                    bytes = new List<byte>();
                }
            }

            return Parameters;
        }
    }
}
