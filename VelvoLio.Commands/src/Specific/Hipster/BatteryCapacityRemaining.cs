/*
 * Passes bytes 17 and 18, in that order, to the ToFloatFromBigEndian extension and returns its
 * float; a response under 19 bytes throws.
 */
using System;
using System.Linq;
using VelvoLio.Common;
using VelvoLio.Interface;

namespace VelvoLio.Commands.Specific.Hipster
{
    public class BatteryCapacityRemaining : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            var res = new byte[] {data[17], data[18] }.AsEnumerable().ToFloatFromBigEndian();
            return res;
        }
    }
}
