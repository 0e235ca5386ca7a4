namespace VelvoLio.CalibrationInterface
{
    /// <summary>
    /// A calibration record handed over to be saved.
    /// </summary>
    public interface ICalibrationRecord
    {
    }
}
