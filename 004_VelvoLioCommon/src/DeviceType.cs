namespace VelvoLio.Common
{
    /// <summary>
    /// NONE is 0, so an unset device type is NONE.
    /// </summary>
    public enum DeviceType
    {
        NONE = 0,

        EXOGO = 1,
        EXO3 = 2,
        EXOGOANDSONDE = 3,

        EXO2 = 4,
        EXO1 = 5
    }
}
