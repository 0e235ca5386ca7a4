/*
 * Reads and writes a depth sensor's pressure offset, mounting mode, latitude and altitude through
 * the device communication controller. GetDepthSensorSettings fills a settings object from the
 * connection info and marks the four device-held fields with sentinel values. It then sends read
 * requests whose responses arrive through exoSettingsGet_handler, which overwrites those
 * sentinels. It returns after a fixed number of timed passes, whether or not every answer arrived.
 * SetDepthSensorSettings turns a settings object into four write commands and runs them through
 * CommonController.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelvoLio.Common;

namespace VelvoLio.Controllers.Functionality.ExoSettings
{
    public partial class DepthSensorSettingsController
    {
        EventHandler settingsGetHandler;
        EventHandler settingsSetHandler;
        Models.Domain.ExoSettings.DepthSensorSettings depthSensorSettings;

        /// <summary>
        /// Variable codes used both to request and to write each setting. exoSettingsGet_handler
        /// matches the same values as literals, so changing a code here means changing its case
        /// label there too.
        /// </summary>
        private enum DepthSensorSettingsVariable
        {
            PressureOffset = 0xF5,
            MountingMode = 0xF6,
            Latitude = 0xF7,
            Altitude = 0xF8
        }

        /// <summary>
        /// Measurement identifier array passed unchanged with every read request and with the batch
        /// write.
        /// </summary>
        private int[] exoDepthSensorDeviceMeasurement = new int[] { 0, 34 };

        public DepthSensorSettingsController()
        {
        }

        void exoSettingsSet_handler(object sender, EventArgs e)
        {
            
        }

        void exoSettingsGet_handler(object sender, EventArgs e)
        {
            // An EventArgs that is not a GenericDataModel makes this cast throw. A null argument
            // passes through and is caught by the check below.
            var data = (Models.GenericDataModel)e;

            // Drops responses whose source address differs from the one stored by
            // GetDepthSensorSettings, so replies from other devices on the link don't overwrite
            // these settings.
            if (data == null || !data.SourceAddress.IsEqual(exoDeviceInfo.Address))
            {
                return;
            }

            switch (data.RequestPacket.Variable)
            {
                case 0xF5:
                    depthSensorSettings.Offset = (float)Convert.ToDouble(data.Response.ToString());
                    break;
                case 0xF6:
                    // Exactly "1" gives mounting option 1. Any other text, such as "0" or "2",
                    // gives 0.
                    depthSensorSettings.MountingOption = data.Response.ToString().Equals("1") == true ? (Int16)1 : (Int16)0;
                    break;
                case 0xF7:
                    depthSensorSettings.Latitude = (float)Convert.ToDouble(data.Response.ToString());
                    break;
                case 0xF8:
                    depthSensorSettings.Altitude = (float)Convert.ToDouble(data.Response.ToString());
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns null for null connection info. Otherwise it sleeps up to 600 ms in total (3
        /// passes × 4 requests × 50 ms). It returns the object even if some fields still hold their
        /// sentinel.
        /// </summary>
        public Models.Domain.ExoSettings.DepthSensorSettings GetDepthSensorSettings(Models.ResponseModels.AddressDataParamListModel connectedDepthSensorInfo)
        {
            if (connectedDepthSensorInfo == null)
            {
                return null;
            }

            //To be use by success Handler
            exoDeviceInfo = new Models.ResponseModels.AddressDataParamListModel();
            // The handler compares each response's source address against this copy, so it must be
            // set before any request goes out.
            exoDeviceInfo.Address = connectedDepthSensorInfo.Address;
            exoDeviceInfo.SerialNumber = connectedDepthSensorInfo.SerialNumber;

            depthSensorSettings = new Models.Domain.ExoSettings.DepthSensorSettings()
            {
                PortNumber = connectedDepthSensorInfo.Port.ToString(),
                SerialNumber = connectedDepthSensorInfo.SerialNumber,
                FirmwareVersion = connectedDepthSensorInfo.FirmwareVersion,
                SensorType = connectedDepthSensorInfo.GetHardwareType(),
                DepthSmartQCScore = Common.Utility.Instance.GetQCValueFromAddressDataParamListModel(connectedDepthSensorInfo, 36),
            };            

            settingsGetHandler += exoSettingsGet_handler;

            //Update other details by sending request to device             
            depthSensorSettings.Altitude = depthSensorSettings.Offset = depthSensorSettings.Latitude = Single.PositiveInfinity;
            // Infinity and Int16.MaxValue mark a field as not yet answered. The handler replaces
            // them, and the loop below re-requests only fields still holding them. A device that
            // really reports infinity for a field would be asked again on each pass.
            depthSensorSettings.MountingOption = Int16.MaxValue;            

            // Runs at most three passes, and a field answered during an earlier pass is skipped.
            // For example, if only latitude is still missing after pass one, pass two sends just
            // that request.
            for (int count = 0; count < 3; count++)
            {
                if (depthSensorSettings.Altitude == Single.PositiveInfinity)
                {
                    Controller.CommunicationController.Instance.CreateAndSendRequest<string>((int)DepthSensorSettingsVariable.Altitude, exoDepthSensorDeviceMeasurement, new List<byte>(), new EventHandler(exoSettingsGet_handler), connectedDepthSensorInfo.Address);

                    // Gives the response time to arrive and update the field before the next
                    // check. The checks only read the field and never wait for a specific reply.
                    System.Threading.Thread.Sleep(50);
                }

                if (depthSensorSettings.Offset == Single.PositiveInfinity)
                {
                    Controller.CommunicationController.Instance.CreateAndSendRequest<string>((int)DepthSensorSettingsVariable.PressureOffset, exoDepthSensorDeviceMeasurement, new List<byte>(), new EventHandler(exoSettingsGet_handler), connectedDepthSensorInfo.Address);

                    System.Threading.Thread.Sleep(50);
                }

                if (depthSensorSettings.Latitude == Single.PositiveInfinity)
                {
                    Controller.CommunicationController.Instance.CreateAndSendRequest<string>((int)DepthSensorSettingsVariable.Latitude, exoDepthSensorDeviceMeasurement, new List<byte>(), new EventHandler(exoSettingsGet_handler), connectedDepthSensorInfo.Address);

                    System.Threading.Thread.Sleep(50);
                }

                if (depthSensorSettings.MountingOption == Int16.MaxValue)
                {
                    Controller.CommunicationController.Instance.CreateAndSendRequest<string>((int)DepthSensorSettingsVariable.MountingMode, exoDepthSensorDeviceMeasurement, new List<byte>(), new EventHandler(exoSettingsGet_handler), connectedDepthSensorInfo.Address);

                    System.Threading.Thread.Sleep(50);
                }

            }
            return depthSensorSettings;
        }

        /// <summary>
        /// Returns false when either argument is null, or when building or executing the commands
        /// throws. Returns true once ExecuteSetAsync completes. No response callback is passed, so
        /// the device's answers to these writes are not inspected here.
        /// </summary>
        public async Task<bool> SetDepthSensorSettings(Models.Domain.ExoSettings.DepthSensorSettings depthSensorSettingsToSet, Models.ResponseModels.AddressDataParamListModel connectedDepthSensorInfo)
        {
            try
            {
                if (connectedDepthSensorInfo == null || depthSensorSettingsToSet == null)
                {
                    return false;
                }

                settingsSetHandler = new EventHandler(exoSettingsSet_handler);

                var commandController = new CommonController();
                var listOfSetMessages = GetListOfSetCommandsForDepthSensorSettings(depthSensorSettingsToSet, connectedDepthSensorInfo);

                await commandController.ExecuteSetAsync(listOfSetMessages, null, exoDepthSensorDeviceMeasurement);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private List<Models.Domain.Common.YSIPCommandInfo> GetListOfSetCommandsForDepthSensorSettings(Models.Domain.ExoSettings.DepthSensorSettings depthSensorSettingsToSet, Models.ResponseModels.AddressDataParamListModel connectedDepthSensorInfo)
        {
            var ysipCommandList = new List<Models.Domain.Common.YSIPCommandInfo>();
            // Commands are built in the order mounting, latitude, altitude, pressure offset.
            // Mounting option 0 sends byte 0, and any other value, such as 2, sends byte 1. Float
            // fields go out as the bytes from ToBytesBigEndian.
            ysipCommandList.Add(Common.YSIPUtility.PrepareYSIPCommand(connectedDepthSensorInfo.Address, (int)DepthSensorSettingsVariable.MountingMode, depthSensorSettingsToSet.MountingOption == 0 ? new byte[] { 0 } : new byte[] { 1 }));
            ysipCommandList.Add(Common.YSIPUtility.PrepareYSIPCommand(connectedDepthSensorInfo.Address, (int)DepthSensorSettingsVariable.Latitude, depthSensorSettingsToSet.Latitude.ToBytesBigEndian()));
            ysipCommandList.Add(Common.YSIPUtility.PrepareYSIPCommand(connectedDepthSensorInfo.Address, (int)DepthSensorSettingsVariable.Altitude, depthSensorSettingsToSet.Altitude.ToBytesBigEndian()));
            ysipCommandList.Add(Common.YSIPUtility.PrepareYSIPCommand(connectedDepthSensorInfo.Address, (int)DepthSensorSettingsVariable.PressureOffset, depthSensorSettingsToSet.Offset.ToBytesBigEndian()));            

            return ysipCommandList;
        }
    }
}
