namespace VelvoLio.Common
{
	/// <summary>
	/// Selects the dissolved-oxygen reading used for calibration.
	/// </summary>
	public enum DOCalibParam
    {
		Sat = 0,
		Local = 1,
        Mgl = 2
    }
}
