/*
 * Reads a sequenced parameter list. Payload byte 0 becomes the sequence number, and the rest is
 * walked in a three-step counter cycle that builds port-and-code records. Both are returned
 * together in one extended model.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using VelvoLio.Models.ResponseModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelvoLio.Commands.Common
{
    class DataListParametersExtended : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            var dataLength = Utility.Instance.GetDataLength(data);
            var dataBytes = data.Skip(17).Take(dataLength).ToArray();

            var Parameters = new List<DataListParametersModel>();
            // counter runs 1, 2, 3 and resets after each record, so every third loop pass closes a
            // record, and the bytes gathered on passes 2 and 3 form its code.
            var counter = 0;

            var bytes = new List<byte>();
            for (var i = 1; i < dataBytes.Length - 1; i += 3)
            {
                counter++;
                if (counter != 1) // To avoid Sequence Number
                {
                    // Indexes the payload, not the whole frame.
                    bytes.Add(dataBytes[i]);
                }
                if (counter == 3)
                {
                    Parameters.Add(new DataListParametersModel() { Port = dataBytes[i], Code = bytes.AsEnumerable().ToIntFromBigEndian() });
                    counter = 0;
                    bytes = new List<byte>();
                }
            }

            // An incomplete final cycle is dropped, since a record is only added when counter
            // reaches 3.
            return new DataListParametersModelExt()
            {
                Sequence = dataBytes[0],
                ParamsList = Parameters
            };
        }
    }
}
