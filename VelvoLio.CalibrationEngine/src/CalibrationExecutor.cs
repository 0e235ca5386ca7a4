/*
 * Starts a calibration on a network of devices and answers questions about it by sending get and
 * set commands through ICommandExecutor. CanCalibrate looks up a sonde in the network and asks its
 * deployment status, while StartCalibration records what is to be calibrated and hands the devices
 * to a single AveragingModeExecutor, which keeps sending its commands in the background.
 * GetNoOfCalibrationPoint finds the device that can calibrate the given measurement and reads how
 * many calibration points it reports. Each query builds one CommandInfo and reads only the first
 * response.
 */
using VelvoLio.CalibrationEngine.Utility;
using VelvoLio.CalibrationInterface;
using VelvoLio.Common;
using VelvoLio.Controller;
using VelvoLio.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VelvoLio.CalibrationEngine
{
    /// <summary>
    /// This class will only init the calibration  , will do nothing else after init command execution 
    /// This class will check states of sondes and can throw exception if calibration could not be initiated
    /// </summary>
    public class CalibrationExecutor
    {
        private ICommunicationController communicationController;
        /// <summary>
        /// One executor per instance, so calling StartCalibration again while the earlier run has
        /// not been stopped throws "Process already started" from Start.
        /// </summary>
        private readonly AveragingModeExecutor averagingModeExecutor;
        private ICommandExecutor commandExecutor;
        /// <summary>
        /// All devices on the network, given at construction and searched by CanCalibrate and
        /// GetNoOfCalibrationPoint.
        /// </summary>
        private IList<IDeviceDetail> exoNetwork;
        private IList<IDeviceDetail> devicesToCalibrate;
        private IDeviceParameter parameterToCalibrate;

        public CalibrationExecutor(ICommunicationController communicationController, ICommandExecutor commandExecutor, IList<IDeviceDetail> exoNetwork)
        {
            this.communicationController = communicationController;
            this.commandExecutor = commandExecutor;
            this.exoNetwork = exoNetwork;
            averagingModeExecutor = new AveragingModeExecutor(communicationController, commandExecutor);
        }

        /// <summary>
        /// The arguments are not used. The result depends only on whether a sonde is found in the
        /// network and reports Undeployed. An Unknown or Deployed status gives false.
        /// </summary>
        public async Task<bool> CanCalibrate(IDeviceDetail sensorToCalibrate, IDeviceParameter pararmeterToCalibrate)
        {
            //check if sonde is deployed 
            byte[] sondeAddress;
            // Only a sonde found in the network is queried; otherwise the result is false and no
            // command is sent.
            if (AddressUtility.IsSondeAvailableInExoNetwork(exoNetwork, out sondeAddress))
            {
                var deploymentStatus = await GetDeploymentStatus(sondeAddress);
                if (deploymentStatus == SondeDeploymentStatus.Undeployed)
                {
                    return true;
                }
            }

            return false;
        }

        public void StartCalibration(IList<IDeviceDetail> devicesToCalibrate, IDeviceParameter parameterToCalibrate)
        {
            // Both arguments are checked before any field changes, so a null leaves the earlier
            // devices and parameter in place and starts nothing.
            if (devicesToCalibrate == null || parameterToCalibrate == null)
            {
                throw new ArgumentNullException("Devices to calibrate is null");
            }
            this.devicesToCalibrate = devicesToCalibrate;
            this.parameterToCalibrate = parameterToCalibrate;

            // The full list is passed on unchanged, so every device to calibrate receives the
            // averaging commands.
            var devicesToDisableAvergaingMode = GetDevicesToDisableAvergaingMode(devicesToCalibrate);
            averagingModeExecutor.Start(devicesToDisableAvergaingMode);
        }

        /// <summary>
        /// Picks the device through CalibrationUtility, which uses GetDeviceDetail below.
        /// </summary>
        public async Task<int?> GetNoOfCalibrationPoint(IDeviceParameter deviceParameter)
        {
            var item = CalibrationUtility.GetDeviceDetail(exoNetwork, deviceParameter);
            return await GetNoOfCalibrationPoint(item, deviceParameter);
        }

        /// <summary>
        /// Returns the first device, in network order, whose CalibratableParameters contains a
        /// measurement equal to the parameter's DeviceMeasurement; devices with a null list are
        /// skipped, and no match gives null.
        /// </summary>
        internal static IDeviceDetail GetDeviceDetail(IList<IDeviceDetail> exoNetwork, IDeviceParameter deviceParameter)
        {
            foreach (var detailItem in exoNetwork)
            {
                if (detailItem.CalibratableParameters != null)
                {
                    if (detailItem.CalibratableParameters.FirstOrDefault(x => x.DeviceMeasurement.IsEqual(deviceParameter.DeviceMeasurement)) != null)
                    {
                        return detailItem;
                    }
                }
            }
            return null;
        }

        private async Task<SondeDeploymentStatus> GetDeploymentStatus(byte[] sondeAddress)
        {
            // A get command with no data to the sonde's address; its measurement bytes are fixed
            // rather than taken from any parameter.
            var commands = new List<ICommandInfo> {
                new CommandInfo
                {
                    Data = new List<byte>() ,
                    DeviceMeasurement = new byte[] { 0x00 , 0x01},
                    DestinationAddress = sondeAddress,
                    Variable =  Constants.DeploymentStatus
                }
            };
            IList<GenericDataModel> deploymentState = await commandExecutor.ExecuteGetAsync(commands) ;
            // An empty response list means no reply and gives Unknown; only the first element is
            // read.
            if (deploymentState.Count > 0)
            {
                // A response text of "0" (not logging) is read as Undeployed; any other value is
                // read as Deployed.
                if (deploymentState[0].Response.ToString() == "0")
                {
                    return SondeDeploymentStatus.Undeployed;
                }
                return SondeDeploymentStatus.Deployed;
            }
            return SondeDeploymentStatus.Unknown;
        }

        private async Task<int?> GetNoOfCalibrationPoint(IDeviceDetail deviceDetail, IDeviceParameter deviceParameter)
        {
            // Addresses the device by its YSIPAddress and asks for the CalibrationPoints variable
            // of the given measurement.
            var commands = new List<ICommandInfo> {
                new CommandInfo
                {
                    Data = new List<byte>() ,
                    DeviceMeasurement = deviceParameter.DeviceMeasurement,
                    DestinationAddress = deviceDetail.YSIPAddress,
                    Variable =  Constants.CalibrationPoints
                }
            };
            IList<GenericDataModel> noOfCalibrationPoint = await commandExecutor.ExecuteGetAsync(commands);
            if (noOfCalibrationPoint.Count > 0)
            {
                // The first response is cast to int; with no response the method gives null, not
                // zero.
                return (int)noOfCalibrationPoint[0].Response;

            }
            return null;
        }


        private IList<IDeviceDetail> GetDevicesToDisableAvergaingMode(IList<IDeviceDetail> devicesToCalibrate)
        {
           return devicesToCalibrate;
        }
    }
}
