using VelvoLio.Controller;
using VelvoLio.Models.Domain.Common;
using VelvoLio.Models.ResponseModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VelvoLio.Controllers.Functionality
{
    /// <summary>
    /// Class that manage common functionality like calibration, configuation modes
    /// </summary>
    public class CommonController
    {
        #region init

        ICommunicationController communicationController;

        public CommonController()
        {
            communicationController = CommunicationController.Instance;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Gets the sallinity 
        /// </summary>
        /// <param name="eventHandler">Event handler</param>
        public void GetSalinityData(EventHandler eventHandler)
        {
            int[] deviceParameter = new int[] { 0x00, 0x13 };
            // Picks the first module whose ListCode contains 19 and matches the 0x13 in
            // deviceParameter. If no module lists it, FirstOrDefault gives the default address and
            // the request is still sent.
            var address = LiveDataController.Instance.DeviceTypeCodeList.Where((data) => data.ListCode.Contains(19)).Select(data => data.Address).FirstOrDefault();
            communicationController.CreateAndSendRequest<List<float>>(0, deviceParameter, new List<byte>(), eventHandler, address, 0x00, 500);
        }

        /// <summary>
        /// Gets th barometer data
        /// </summary>
        /// <param name="eventHandler">Event handler</param>
        public void GetBaramoterData(EventHandler eventHandler)
        {
            int[] deviceParameter = new int[] { 0x00, 0x10 };
            // Same lookup as salinity, using code 16 to match parameter byte 0x10.
            var address = LiveDataController.Instance.DeviceTypeCodeList.Where((data) => data.ListCode.Contains(16)).Select(data => data.Address).FirstOrDefault();
            communicationController.CreateAndSendRequest<List<float>>(0, deviceParameter, new List<byte>(), eventHandler, address, 0x00, 500);
        }

        public void GetTemperatureData(EventHandler eventHandler)
        {
            // Same lookup, using code 14 to match parameter byte 0x0E. The ORP address in the
            // averaging methods uses code 14 too, so both resolve to the same module.
            var address = LiveDataController.Instance.DeviceTypeCodeList.Where((data) => data.ListCode.Contains(14)).Select(data => data.Address).FirstOrDefault();
            communicationController.CreateAndSendRequest<List<float>>(0, new int[] { 0x00, 0x0E }, new List<byte>(), eventHandler, address, 0x00, 500);
        }

        /// <summary>
        /// Disables the Do Averaging mode for calibration
        /// </summary>
        public void DisableDoAveragingModeForCalibration()
        {
            var doAddress = LiveDataController.Instance.DeviceTypeCodeList.Where((data) => data.ListCode.Contains(9)).Select(data => data.Address).FirstOrDefault();
            var orpAddress = LiveDataController.Instance.DeviceTypeCodeList.Where((data) => data.ListCode.Contains(14)).Select(data => data.Address).FirstOrDefault();

            // Variable 0x2A with data 1 goes to both the DO module and the code-14 module.
            // EnableDoAveragingModeForCalibration sends the same request with 0, so each call here
            // should be paired with that method after calibration.
            CommunicationController.Instance.CreateAndSendRequest<List<byte>>(0x2A, new int[] { 00, 00 }, new List<byte>() { 1 }, null, doAddress, 0x30, 500);
            CommunicationController.Instance.CreateAndSendRequest<List<byte>>(0x2A, new int[] { 00, 00 }, new List<byte>() { 1 }, null, orpAddress, 0x30, 500);
        }

        /// <summary>
        /// Enables the Do Averaging mode for calibration
        /// </summary>
        public void EnableDoAveragingModeForCalibration()
        {
            var doAddress = LiveDataController.Instance.DeviceTypeCodeList.Where((data) => data.ListCode.Contains(9)).Select(data => data.Address).FirstOrDefault();
            var orpAddress = LiveDataController.Instance.DeviceTypeCodeList.Where((data) => data.ListCode.Contains(14)).Select(data => data.Address).FirstOrDefault();
            // Data 0 undoes the value 1 written by DisableDoAveragingModeForCalibration. No
            // handler is passed, so any failure goes unseen.
            CommunicationController.Instance.CreateAndSendRequest<List<byte>>(0x2A, new int[] { 00, 00 }, new List<byte>() { 0 }, null, doAddress, 0x30, 500);
            CommunicationController.Instance.CreateAndSendRequest<List<byte>>(0x2A, new int[] { 00, 00 }, new List<byte>() { 0 }, null, orpAddress, 0x30, 500);
        }

        /// <summary>
        /// Execute the setCommands one by one
        /// Device response are not handled. We are ignoring the same
        /// </summary>
        /// <param name="setCommands">Set commands to be executed</param>
        /// <param name="eventHandler">Common event handler</param>
        /// <param name="deviceAndMeasurementParameter">Data input parameter's - deviceParameter and measurementParameter</param>
        private void ExecuteSetCommands(List<YSIPCommandInfo> setCommands, EventHandler eventHandler, int[] deviceAndMeasurementParameter)
        {
            // Sends the commands in list order from the calling thread, with no wait for a reply
            // between them. Each one goes to its own DestinationAddress with its own Variable and
            // Data, and they all share the same parameter pair and handler. An empty list sends
            // nothing.
            foreach (var setCmd in setCommands)
            {
                //Requesting the module. So dont need to analyse the module response
                CommunicationController.Instance.CreateAndSendRequest<byte>(setCmd.Variable, deviceAndMeasurementParameter, setCmd.Data.ToList(), eventHandler, setCmd.DestinationAddress, 0x01, 500);
            }
        }

        /// <summary>
        /// Execute the setCommands one by one
        /// Device response are not handled. We are ignoring the same.
        /// </summary>
        /// <param name="setCommands">Set commands to be executed</param>
        /// <param name="eventHandler">Common event handler</param>
        /// <param name="deviceAndMeasurementParameter">Data input parameter's - deviceParameter and measurementParameter</param>
        /// <returns>Always returns true</returns>
        public async Task<bool> ExecuteSetAsync(List<YSIPCommandInfo> setCommands, EventHandler eventHandler, int[] deviceAndMeasurementParameter)
        {
            // Task.Run moves the sends and the fixed 500 ms pause off the caller's thread. The
            // await only finishes after that pause, so callers get true at least half a second
            // after the last command was handed over.
            await Task.Run(() => {
                ExecuteSetCommands(setCommands, eventHandler, deviceAndMeasurementParameter);
                System.Threading.Thread.Sleep(500);
            });
            // The result is true whatever the sends did, because responses are never checked. Use
            // the event handler to see replies, not this value.
            return true;
        }
        #endregion
    }
}
