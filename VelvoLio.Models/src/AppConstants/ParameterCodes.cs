namespace VelvoLio.Models.AppConstants
{
    /// <summary>
    /// Parameter codes of logged readings and of the readings derived from them.
    /// </summary>
    public enum ParameterCodes
    {
        ROX = 9,
        TEMP = 14,
        BARO = 16,
        CONDRAW = 19,
        CONDSALINITYPPT = 19,
        DOLOCALB = 65,
        TDSMGL = 85,
        RESDO = 93,
        CONDDENSITY = 97,
        CONDSALINITY = 98,
        MGONDO = RESDO,
        CONDDO = CONDDENSITY,
        MGLDO = CONDSALINITY
    }
}
