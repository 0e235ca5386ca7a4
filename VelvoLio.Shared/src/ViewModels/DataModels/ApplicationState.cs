using System.Collections.Generic;
using System.Linq;
using VelvoLio.CalibrationEngine.Utility;
using VelvoLio.Common;
using VelvoLio.Models.Domain.Common;
using VelvoLio.Models.Domain.Enums;
using VelvoLio.Models.ResponseModels;

namespace VelvoLio.Shared.ViewModels.DataModels
{
    /// <summary>
    /// State of the connected device network. The root device is the unit at the near end of the
    /// link: the adapter when one is in the network, otherwise the sonde. With no network every
    /// query answers "nothing connected".
    /// </summary>
    public class ApplicationState
    {
        private static ApplicationState instance;

        private SondeDeploymentStatus sondeDeploymentStatus;

        private ApplicationState()
        {
        }

        public static ApplicationState Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ApplicationState();
                }

                return instance;
            }
        }

        public string ConnectedDeviceBluetoothName { get; set; }

        public List<AddressDataParamListModel> DeviceNetwork { get; set; }

        public ApplicationPage PreviousPage { get; set; }

        /// <summary>
        /// Forgets the network and the facts read from it.
        /// </summary>
        public void Reset()
        {
            DeviceNetwork = null;
            sondeDeploymentStatus = SondeDeploymentStatus.Unknown;
        }

        public AddressDataParamListModel GetRootDevice()
        {
            if (DeviceNetwork == null)
            {
                return null;
            }

            if (AddressUtil.IsAdapterInExoNetwork(DeviceNetwork, out byte[] address)
                || AddressUtil.IsSondeAvailableInExoNetwork(DeviceNetwork, out address))
            {
                return AddressUtil.GetDevice(DeviceNetwork, address);
            }

            return null;
        }

        public HardwareType RootDeviceType()
        {
            return GetRootDevice()?.GetHardwareType() ?? HardwareType.Unknown;
        }

        /// <summary>
        /// The sonde family follows the model string: 1.5.1 is EXO1, 1.5.2 EXO2, 1.5.3 EXO3.
        /// </summary>
        public DeviceType RootDeviceTypeForDisplay()
        {
            switch (RootDeviceType())
            {
                case HardwareType.DG_Ex_Adapter:
                    return DeviceType.ADAPTER;
                case HardwareType.EXO_Sonde_1:
                    return DeviceType.EXO1;
                case HardwareType.EXO_Sonde_2:
                    return DeviceType.EXO2_SONDE;
                case HardwareType.EXO_Sonde_3:
                    return DeviceType.EXO3;
                default:
                    return DeviceType.NONE;
            }
        }

        public string RootDeviceInstrumentId()
        {
            return GetRootDevice()?.InstrumentId;
        }

        public bool IsSondeRootDevice()
        {
            return GetRootDevice() != null && RootDeviceType() != HardwareType.DG_Ex_Adapter;
        }

        /// <summary>
        /// The worst score (Bad before OK before Good) of the devices whose parameters were
        /// scored; Unknown when none was.
        /// </summary>
        public QCValue GetQcForDevices()
        {
            var scores = (DeviceNetwork ?? new List<AddressDataParamListModel>())
                .Where(device => device.ParametersQcValues.Any())
                .Select(device => device.QcScore)
                .Where(score => score == QCValue.Bad || score == QCValue.OK || score == QCValue.Good)
                .ToList();
            return QCScoreUtility.GetDeviceQCScore(scores);
        }

        public SondeDeploymentStatus GetSondeDeploymentStatus()
        {
            return sondeDeploymentStatus;
        }

        public void SetSondeDeploymentStatus(SondeDeploymentStatus status)
        {
            sondeDeploymentStatus = status;
        }

        public void SetSondeInstrumentId(string instrumentId)
        {
            if (DeviceNetwork != null && AddressUtil.IsSondeAvailableInExoNetwork(DeviceNetwork, out byte[] address))
            {
                AddressUtil.GetDevice(DeviceNetwork, address).InstrumentId = instrumentId;
            }
        }

        public void SetAdapterInstrumentId(string instrumentId)
        {
            if (DeviceNetwork != null && AddressUtil.IsAdapterInExoNetwork(DeviceNetwork, out byte[] address))
            {
                AddressUtil.GetDevice(DeviceNetwork, address).InstrumentId = instrumentId;
            }
        }
    }
}
