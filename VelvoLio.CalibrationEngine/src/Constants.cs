namespace VelvoLio.CalibrationEngine
{
    /// <summary>
    /// Variable numbers of the requests the calibration engine sends.
    /// </summary>
    public static class Constants
    {
        public const int CalibrationDateTime = 4;
        public const int QCScore = 20;
        public const int CalibrationPoints = 21;
        public const int EnvironmentStimulus = 35;
        public const int AveragingMode = 42;
        public const int DeploymentStatus = 248;
    }
}
