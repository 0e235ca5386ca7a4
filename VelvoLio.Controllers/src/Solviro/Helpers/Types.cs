namespace Solviro.Helpers
{
    public static class Types
    {
        /// <summary>
        /// Variable numbers of the sensor calibration registers, as CmdCode holds them.
        /// </summary>
        public static class CommunicationType
        {
            public const int SENSORQC = VelvoLio.Common.CmdCode.ReadFileRecord;
            public const int LASTCALIBRATIONDATE = VelvoLio.Common.CmdCode.ReadRegisterValues;
            public const int FACTORYRESET = VelvoLio.Common.CmdCode.SendRegister;
        }
    }
}
