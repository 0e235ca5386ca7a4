using System.Collections.Generic;
using VelvoLio.CalibrationInterface;

namespace VelvoLio.CalibrationEngine.Utility
{
    public static class CalibrationUtility
    {
        /// <summary>
        /// The first device that can calibrate the parameter's measurement, or null.
        /// </summary>
        public static IDeviceDetail GetDeviceDetail(IList<IDeviceDetail> exoNetwork, IDeviceParameter deviceParameter)
        {
            return CalibrationExecutor.GetDeviceDetail(exoNetwork, deviceParameter);
        }
    }
}
