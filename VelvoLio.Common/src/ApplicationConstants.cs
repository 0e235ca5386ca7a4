namespace VelvoLio.Common
{
    /// <summary>
    /// Variable numbers and codes of requests, grouped by what they address.
    /// </summary>
    public static class ApplicationConstants
    {
        public enum DeploymentTemplateVariables
        {
            UserFilNamePrefix = 192,
            BurstModeLoggingDuration = 194,
            AdaptiveLoggingParameters = 196,
            AdaptiveLoggingDuration = 197,
            AdaptiveLoggingInterval = 198,
            AdditionalAverageTime = 202,
            SampleWipingInterval = 235,
            LoggingInterval = 247,
            SondeOperatingMode = 250,
            FolderName = 251,
            SiteName = 252,
            UserID = 254
        }

        public enum SondeDeploymentStatusParameter
        {
            AvgMode = 41,
            StartDeployment = 248
        }

        /// <summary>
        /// Device byte of a request, or the parameter code a module lists.
        /// </summary>
        public enum MeasurementDevice
        {
            None = 0,
            Temperature = 14,
            Turbidity = 21,
            Wiper = 38
        }

        public enum MeasurementCategory
        {
            None = 0
        }

        /// <summary>
        /// Milliseconds; one transaction is one request and the wait for its reply.
        /// </summary>
        public enum ApplicationTimeConstants
        {
            DeviceLoadTransaction = 500
        }

        public enum TurbidityFunctionalVariable
        {
            CalibrationInput = 2,
            SetNewCalibration = 3,
            LastCalibTime = 4,
            CalibrationCoefficients = 5,
            CalibrationBucket = 7,
            PermPrevCalibRes = 9,
            TemperaryCalibrationCoefficents = 13,
            SensorRange = 16,
            TempListLength = 18,
            SensorStablity = 19,
            QcScore = 20,
            NumberOfCalibPoints = 21,
            AveragingMode = 42
        }

        /// <summary>
        /// Command type of a request; any value other than 0 is sent as a write.
        /// </summary>
        public enum RequestResponseMode
        {
            Set = 0x30
        }

        public enum SondeFunctionalVariable
        {
            FirmwareVersion = 3
        }

        public enum LiveDataDisplayVariable
        {
            AllMeasurement = 0
        }

        public enum WiperVariable
        {
            SetBurstWiper = 201
        }
    }
}
