using System.Collections.Generic;
using System.Linq;
using VelvoLio.CalibrationInterface;
using VelvoLio.Common;

namespace VelvoLio.CalibrationEngine.Utility
{
    public static class AddressUtility
    {
        /// <summary>
        /// Same rule as AddressUtil.IsSondeAvailableInExoNetwork, on the calibration view of the
        /// network: the first sonde wins, and the address stays null when there is none.
        /// </summary>
        public static bool IsSondeAvailableInExoNetwork(IList<IDeviceDetail> exoNetwork, out byte[] sondeAddress)
        {
            IDeviceDetail sonde = exoNetwork.FirstOrDefault(a => AddressUtil.IsSonde(a.HardwareType));
            sondeAddress = sonde?.YSIPAddress;
            return sonde != null;
        }
    }
}
