namespace VelvoLio.Models.ResponseModels.ResponseItems.CommonItems
{
    /// <summary>
    /// Device and measurement bytes of a request.
    /// </summary>
    public enum ExoDeviceMeasurement
    {
        Exo_GetAllValues = 0,
        Exo_ODOSensor = 8,
        Exo_ODOSatSensor = 9
    }

    /// <summary>
    /// Parameter codes of the optical DO readings.
    /// </summary>
    public enum ExoMeasurementType
    {
        DOSat = 9,
        DOMgL = 10,
        DOLocal = 79
    }
}
