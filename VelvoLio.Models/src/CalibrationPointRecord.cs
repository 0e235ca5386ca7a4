/*
 * Carries one calibration point's readings. Every value except the point number is held as text.
 */
namespace VelvoLio.Models
{
    public class CalibrationPointRecord
    {
        public int CalibrationPointNumber { get; set; }
        public string PreCalibrationValue { get; set; }
        public string PostCalibrationValue { get; set; }
        public string IsStable { get; set; }
        public string Temperature { get; set; }
        public string StandardValue { get; set; }
    }
}
