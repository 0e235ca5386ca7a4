/*
 * Finds the devices on a network and enriches each entry with details read from the devices
 * themselves. FetchExoNetwork must succeed first, because it fills the shared device list that
 * every later query walks or searches. FetchDetails then runs device info, QC scores and
 * instrument IDs in that order, and publishes the list to ApplicationState only if the earlier
 * steps succeed. Battery and memory reads are separate one-shot queries, and one lazily created
 * instance sends all commands through the shared CommunicationController.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelvoLio.CalibrationEngine;
using VelvoLio.Common;
using VelvoLio.Controller;
using VelvoLio.Controllers;
using VelvoLio.Interface;
using VelvoLio.Models.ResponseModels;
using VelvoLio.Shared.ViewModels.DataModels;

namespace VelvoLio.Shared
{
    public partial class ExoInformation
    {
        private ICommandExecutor commandExecutor;
        private ICommunicationController communicationController;
        /// <summary>
        /// Stays null until GetExoNetwork succeeds; later steps change its entries in place rather
        /// than replacing them.
        /// </summary>
        private List<AddressDataParamListModel> addressDataParamListModels;


        public ExoInformation(ICommandExecutor commandExecutor, ICommunicationController communicationController)
        {
            this.commandExecutor = commandExecutor;
            this.communicationController = communicationController;


        }

        /// <summary>
        /// Both branches return the same value as GetExoNetwork, so a failed discovery gives false
        /// and leaves any earlier list in place.
        /// </summary>
        public async Task<bool> FetchExoNetwork()
        {
            bool isNetworkRetrieved = await GetExoNetwork();

            if (!isNetworkRetrieved)
                return isNetworkRetrieved;
            return true;
        }

        /// <summary>
        /// Returns false without sending anything when no list has been discovered or it is empty.
        /// The first failing step ends the call with false, skipping the ApplicationState update.
        /// GetInstrumentId cannot fail this way because it always returns true.
        /// </summary>
        public async Task<bool> FetchDetails()
        {
            if (addressDataParamListModels != null && addressDataParamListModels.Any())
            {
                var isGetDevicesRetrieved = await GetDeviceInfo();
                if (!isGetDevicesRetrieved)
                    return isGetDevicesRetrieved;
                var isQcScoreRetrieved = await GetQcScore();
                if (!isQcScoreRetrieved)
                    return isQcScoreRetrieved;
                var isInstrumentIdRetrieved = await GetInstrumentId();
                if (!isInstrumentIdRetrieved)
                    return isInstrumentIdRetrieved;
                // Deployment status is read only when the list holds a sonde; otherwise the stored
                // status is left as it was.
                if (AddressUtil.IsSondeAvailableInExoNetwork(addressDataParamListModels, out byte[] sondeAddress))
                {
                    var sondeDeploymentStatus =
                        await CalibrationManager.Instance.GetSondeDeploymentStatus(sondeAddress);

                    ApplicationState.Instance.SetSondeDeploymentStatus(sondeDeploymentStatus);
                }

                ApplicationState.Instance.DeviceNetwork = addressDataParamListModels;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs the same sonde deployment step as FetchDetails on the current list, so the status
        /// can be refreshed without querying everything again.
        /// </summary>
        public async Task SetDeployementStatus()
        {
            if (AddressUtil.IsSondeAvailableInExoNetwork(addressDataParamListModels, out byte[] sondeAddress))
            {
                var sondeDeploymentStatus =
                    await CalibrationManager.Instance.GetSondeDeploymentStatus(sondeAddress);

                ApplicationState.Instance.SetSondeDeploymentStatus(sondeDeploymentStatus);
            }
        }

        private static ExoInformation instance;

        /// <summary>
        /// Created on first access. The executor and the controller share the same
        /// CommunicationController instance.
        /// </summary>
        public static ExoInformation Instance

        {
            get
            {
                if (instance == null)
                {
                    instance = new ExoInformation(new CommandExecutor(CommunicationController.Instance), CommunicationController.Instance);
                }

                return instance;
            }
        }

        private async Task<bool> GetExoNetwork()
        {
            // The response must be a list of AddressDataParamListModel for discovery to count as
            // successful.
            var commandInfo = new CommandInfo
            {
                Data = new List<byte>(),
                DestinationAddress = new byte[4],
                DeviceMeasurement = new byte[2],
                Variable = 43,
                RepsonseWaitingTime = 600
            };

            var response = await commandExecutor.ExecuteGetAsync(commandInfo);
            if (response is null || response.Response is null)
            {
                return false;
            }

            // The pattern binds a local list that hides the field. The field is assigned only
            // after every serial number is set, so a rejected response never replaces the stored
            // list.
            if (!(response.Response is List<AddressDataParamListModel>) ||
                !(response.Response is List<AddressDataParamListModel> addressDataParamListModels))
            {
                return false;
            }
            
            foreach (var device in addressDataParamListModels)
            {
                // The display serial number is derived from each device's address.
                var serialNumberForDisplay = Utility.Instance.GetSerialNumberForDisplay(device.Address);
                device.SerialNumber = serialNumberForDisplay;
            }

            this.addressDataParamListModels = addressDataParamListModels;
            return true;
        }

        /// <summary>
        /// Sends one request per device and reuses the same CommandInfo, changing only
        /// DestinationAddress. A null or wrongly typed response returns false at once, and devices
        /// handled before it keep their new values.
        /// </summary>
        private async Task<bool> GetDeviceInfo()
        {
            var commandInfo = new CommandInfo
            {
                Data = new List<byte>(),
                DeviceMeasurement = new byte[2],
                Variable = 1,
            };

            foreach (var item in addressDataParamListModels)
            {
                commandInfo.DestinationAddress = item.Address;
                var response = await commandExecutor.ExecuteGetAsync(commandInfo);
                if (response is null || response.Response is null)
                {
                    return false;
                }

                if (!(response.Response is List<AllDeviceInfoModel>  allDeviceInfoModels))
                {
                    return false;
                }

                // Hex-encodes each "Composite Address" value without dashes and joins them with
                // commas, so bytes 01 A2 00 3F give "01A2003F". It can match a device address only
                // when exactly one such entry is present.
                var hexAddress = string.Join(",", allDeviceInfoModels.Where(data => data.ParameterName.Contains("Composite Address")).Select(data => BitConverter.ToString(data.ParameterValue).Replace("-", string.Empty)).ToArray());
                // Versions are read by position: entries 0–2 and 4–6, with 3 skipped. Values 2, 1
                // and 0 give "2.1.0". A response with fewer than seven entries throws
                // ArgumentOutOfRangeException.
                var compositeModelVersion = string.Format("{0}.{1}.{2}", allDeviceInfoModels[0].Value, allDeviceInfoModels[1].Value, allDeviceInfoModels[2].Value);
                var firmwareVersion = string.Format("{0}.{1}.{2}", allDeviceInfoModels[4].Value, allDeviceInfoModels[5].Value, allDeviceInfoModels[6].Value);

                // The device to update is found by comparing hex addresses, not by taking the loop
                // item. Only the first match is written.
                for (int i = 0; i < addressDataParamListModels.Count; i++)
                {
                    if (BitConverter.ToString(addressDataParamListModels[i].Address).Replace("-", string.Empty).Equals(hexAddress))
                    {
                        addressDataParamListModels[i].CompositeModelInfo = compositeModelVersion;
                        addressDataParamListModels[i].FirmwareVersion = firmwareVersion;
                        break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Queries the sonde and then the adapter, each only if present. A null result is skipped,
        /// and the method returns true in every case.
        /// </summary>
        private async Task<bool> GetInstrumentId()
        {
            var commandInfo = new CommandInfo
            {
                Data = new List<byte>()
            };
            if (AddressUtil.IsSondeAvailableInExoNetwork(addressDataParamListModels, out byte[] sondeAddress))
            {
                commandInfo.DestinationAddress = sondeAddress;
                commandInfo.DeviceMeasurement = new byte[]{0,1};
                commandInfo.Variable = 0xFD;
                var result = await commandExecutor.ExecuteGetAsync(commandInfo);
                if (result != null)
                {
                    // The target device is found from the request's destination address. A
                    // response that is not a string stores null, because of the `as` cast.
                    AddressUtil.GetDevice(addressDataParamListModels, result.RequestPacket.DestinationAddress).InstrumentId = result.Response as string;
                }


            }

            if (AddressUtil.IsAdapterInExoNetwork(addressDataParamListModels, out byte[] adapterAddress))
            {
                commandInfo.DestinationAddress = adapterAddress;
                commandInfo.DeviceMeasurement = new byte[]{ 0xFF, 0x01 };
                commandInfo.Variable = 0xFF;
                var result = await commandExecutor.ExecuteGetAsync(commandInfo);
                if (result != null)
                {
                    AddressUtil.GetDevice(addressDataParamListModels, result.RequestPacket.DestinationAddress).InstrumentId = result.Response as string;
                }
            }
            return true;
        }

        /// <summary>
        /// The command depends on the root device type. For any other type the request goes out
        /// with default CommandInfo fields. Returns the response text, or null if there is no
        /// response.
        /// </summary>
        public async Task<string> GetBatteryCapacity()
        {
            var commandInfo = new CommandInfo();

            if (ApplicationState.Instance.RootDeviceTypeForDisplay() == DeviceType.ADAPTER)
            {
                commandInfo.Data = new List<byte>();
                commandInfo.DestinationAddress = new byte[4];
                commandInfo.DeviceMeasurement = new byte[] { 0xFF, 0x01 };
                commandInfo.Variable = 0xF6;
            }
            else if (ApplicationState.Instance.RootDeviceTypeForDisplay() == DeviceType.EXO2_SONDE
                || ApplicationState.Instance.RootDeviceTypeForDisplay() == DeviceType.SONDE_1ATM
                || ApplicationState.Instance.RootDeviceTypeForDisplay() == DeviceType.SONDE_BAROLEVEL)
            {
                commandInfo.Data = new List<byte>();
                commandInfo.DestinationAddress = new byte[4];
                commandInfo.DeviceMeasurement = new byte[] { 0x00, 0x01 };
                commandInfo.Variable = 0xF4;
            }

            var response = await commandExecutor.ExecuteGetAsync(commandInfo);

            if (response is null || response.Response is null)
                return null;

            return response.Response.ToString();
        }

        /// <summary>
        /// Without a sonde in the list, returns null and sends nothing. Unlike the battery read,
        /// this one addresses the sonde directly.
        /// </summary>
        public async Task<string> GetMemoryPercentage()
        {
            byte[] sondeAddress;
            var commandInfo = new CommandInfo();

            if (AddressUtil.IsSondeAvailableInExoNetwork(addressDataParamListModels, out sondeAddress))
            {
                commandInfo.Data = new List<byte>();
                commandInfo.DestinationAddress = sondeAddress;
                commandInfo.DeviceMeasurement = new byte[]{0,1};
                commandInfo.Variable = 0xF6;
            }
            else
                return null;

            var response = await commandExecutor.ExecuteGetAsync(commandInfo);

            if (response == null || response.Response == null)
                return null;
            return response.Response.ToString();
        }

        /// <summary>
        /// CalibrationManager scores the whole list in one call, and a null result counts as
        /// failure. Each device is matched to its result by address. Devices with no match keep
        /// their previous QC values.
        /// </summary>
        private async Task<bool> GetQcScore()
        {
            var results = await CalibrationManager.Instance.GetQcScore(addressDataParamListModels);

            if (results is null)
                return false;

            foreach (var item in addressDataParamListModels)
            {
                var deviceDetail = results.FirstOrDefault(a => a.YSIPAddress.IsEqual(item.Address));
                if (deviceDetail != null && deviceDetail.CalibratableParameters != null)
                {
                    foreach (var deviceParameter in deviceDetail.CalibratableParameters)
                    {
                        // The indexer adds the parameter's score or overwrites it, keyed by
                        // DeviceMeasurement.
                        item.ParametersQcValues[deviceParameter.DeviceMeasurement] = deviceParameter.QCScore;
                    }
                }

                if (deviceDetail != null)
                {
                    // The int cast drops any fractional part, so a score of 87.6 becomes 87 in
                    // QCValue while QcScore keeps 87.6.
                    item.QCValue = (int) deviceDetail.QCScore;
                    item.QcScore = deviceDetail.QCScore;
                    item.QCColor = Utility.Instance.GetQCScoreColor(deviceDetail.QCScore);
                }
            }

            return true;
        }
    }
}
