namespace VelvoLio.Common
{
    /// <summary>
    /// Variable numbers of the sensor calibration registers.
    /// </summary>
    public static class CmdCode
    {
        public const int ReadRegisterValues = 4;
        public const int SendRegister = 6;
        public const int ReadFileRecord = 20;
    }
}
