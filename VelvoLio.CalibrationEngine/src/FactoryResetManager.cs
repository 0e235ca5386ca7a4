using System.Collections.Generic;
using System.Threading.Tasks;
using VelvoLio.CalibrationInterface;
using VelvoLio.Common;
using VelvoLio.Controller;
using VelvoLio.Models;
using static VelvoLio.Common.ApplicationConstants;

namespace VelvoLio.CalibrationEngine
{
    /// <summary>
    /// Puts a sensor measurement back to its factory calibration.
    /// </summary>
    public class FactoryResetManager
    {
        private ICommunicationController communicationController;

        /// <summary>
        /// The executor is not needed: the reset's acknowledgement comes through the communication
        /// controller.
        /// </summary>
        public FactoryResetManager(ICommunicationController communicationController, ICommandExecutor commandExecutor)
        {
            this.communicationController = communicationController;
        }

        /// <summary>
        /// Writes the factory-reset register of the parameter's measurement on the device.
        /// ExecutionStatus is true when the device acknowledged the write.
        /// </summary>
        public async Task<ExecutionResult> FactoryReset(IDeviceDetail deviceDetail, IDeviceParameter deviceParameter)
        {
            ExecutionResult executionResult = new ExecutionResult();
            int[] deviceMeasurement = new int[] { deviceParameter.DeviceMeasurement[0], deviceParameter.DeviceMeasurement[1] };
            await Task.Run(() => communicationController.CreateAndSendRequest<object>(CmdCode.SendRegister, deviceMeasurement, new List<byte>(),
                (sender, e) => executionResult.ExecutionStatus = true, deviceDetail.YSIPAddress, (int)RequestResponseMode.Set));
            return executionResult;
        }
    }
}
