namespace VelvoLio.Shared.ViewModels.Misc
{
    /// <summary>
    /// Calib point.
    /// </summary>
    public enum CalibPoint
    {
        /// <summary>
        /// Identifies a calibration point by its position in the sequence.
        /// </summary>
        One,
        Two,
        Three
    }
}
