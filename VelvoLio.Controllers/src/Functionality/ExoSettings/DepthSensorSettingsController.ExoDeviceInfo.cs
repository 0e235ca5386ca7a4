using VelvoLio.Models.ResponseModels;

namespace VelvoLio.Controllers.Functionality.ExoSettings
{
    public partial class DepthSensorSettingsController
    {
        /// <summary>
        /// The device whose settings are read; replies from any other address are dropped.
        /// </summary>
        private AddressDataParamListModel exoDeviceInfo;
    }
}
