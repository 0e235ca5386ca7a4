namespace VelvoLio.Common
{
	/// <summary>
	/// Selects the dissolved-oxygen reading used for calibration.
	/// </summary>
	public enum DOCalibParam
    {
		Sat = 0,
		Local = 1,
        Mgl = 2,
        // Names used by the calibration pages: % Sat, % Local and mg/L.
        AtmosphericCalib = Sat,
        AirSaturation = Sat,
        DOCalibration = Local,
        BarometerPressure = Local,
        OneZero = Mgl,
        Salinity = Mgl
    }
}
