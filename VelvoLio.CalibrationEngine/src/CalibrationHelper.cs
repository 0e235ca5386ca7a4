using VelvoLio.CalibrationInterface;
using VelvoLio.Common;
using VelvoLio.Controller;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelvoLio.CalibrationEngine
{
    public class CalibrationHelper
    {
        private ICommandExecutor commandExecutor;

        public CalibrationHelper(ICommandExecutor commandExecutor)
        {
            this.commandExecutor = commandExecutor;
        }

        /// <summary>
        /// Same rules as in CalibrationExecutor: no response gives Unknown, "0" (not logging) gives
        /// Undeployed, and anything else gives Deployed.
        /// </summary>
        public async Task<SondeDeploymentStatus> GetDeploymentStatus(byte[] sondeAddress)
        {
            var commands = new List<ICommandInfo> {
                new CommandInfo
                {
                    Data = new List<byte>() ,
                    DeviceMeasurement = new byte[] { 0x00 , 0x01},
                    DestinationAddress = sondeAddress,
                    Variable =  Constants.DeploymentStatus
                }
            };
            var deploymentState = await commandExecutor.ExecuteGetAsync(commands);
            if (deploymentState.Count > 0)
            {
                if (deploymentState[0].Response.ToString() == "0")
                {
                    return SondeDeploymentStatus.Undeployed;
                }
                return SondeDeploymentStatus.Deployed;
            }
            return SondeDeploymentStatus.Unknown;
        }

        /// <summary>
        /// Makes up to 3 rounds of sending a stop command and then reading the status back. The
        /// first round whose status is Undeployed returns true; otherwise the result is false.
        /// </summary>
        public async Task<bool> StopDeployment(byte[] sondeAddress)
        {
            for (int i = 0; i < 3; i++)
            {
                await SendStopDeploymentCommand(sondeAddress);
                SondeDeploymentStatus status = await GetDeploymentStatus(sondeAddress);
                if (status == SondeDeploymentStatus.Undeployed)
                {
                    return true;
                }
            }

            return false;
        }

        private async Task SendStopDeploymentCommand(byte[] sondeAddress)
        {
            var commands = new List<ICommandInfo> {
                new CommandInfo
                {
                    // Sets DeploymentStatus to four zero bytes on the same measurement used by the
                    // status query.
                    Data = new List<byte>() {0x00,0x00,0x00,0x00} ,
                    DeviceMeasurement = new byte[] { 0x00 , 0x01},
                    DestinationAddress = sondeAddress,
                    Variable =  Constants.DeploymentStatus
                }
            };

            await commandExecutor.ExecuteSetAsync(commands);
        }
    }
}
