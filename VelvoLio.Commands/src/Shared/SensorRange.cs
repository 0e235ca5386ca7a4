/*
 * Groups the float list decoded from the frame into min/max pairs numbered from 1, or hands back
 * the raw list when it cannot be paired. Callers must therefore check which type came back.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using VelvoLio.Models;
using System.Collections.Generic;

namespace VelvoLio.Commands.Shared
{
    public class SensorRange : IResponseParser
    {
        public object GetGenericData(byte[] data, System.Type dataType)
        {
            var list = Utility.Instance.GetFloatDataList(data);

            // Pairing needs a non-null, non-empty list of even length. For example, six floats
            // become three ranges with CalibPoint 1, 2 and 3, while five floats return the plain
            // list.
            if (list != null && list.Count != 0 && list.Count % 2 == 0)
            {
                var sequence = 1;
                var sensorRange = new List<VelvoLio.Models.SensorRange>();

                for (var i = 0; i < list.Count; i += 2)
                {
                    var sensorRangeItem = new VelvoLio.Models.SensorRange { Min = list[i], Max = list[i + 1], CalibPoint = sequence++ };
                    sensorRange.Add(sensorRangeItem);
                }
                return sensorRange;
            }
            return list;
        }
    }
}
