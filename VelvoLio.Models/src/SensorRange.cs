/*
 * A sensor's minimum and maximum values, with a calibration point number.
 */
using VelvoLio.Models.Domain.Common;

namespace VelvoLio.Models
{
    public class SensorRange
    {
        public double Min { get; set; }
        public double Max { get; set; }
        public int CalibPoint { get; set; }
    }
}
