/*
 * Renders the frame from byte 17 as four-digit hex strings, two bytes each, stopping while three
 * bytes remain. For example, bytes 0x1A, 0x2B give "1A2B".
 */
using VelvoLio.Interface;
using System;
using System.Collections.Generic;

namespace VelvoLio.Commands.Shared
{
    public class UserCalibarationInputs : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            var list = new List<string>();
            for (var index = 17; index < data.Length - 3; index += 2)
            {
                list.Add(BitConverter.ToString(data, index, 2).Replace("-", string.Empty));
            }

            return list;
        }
    }
}
