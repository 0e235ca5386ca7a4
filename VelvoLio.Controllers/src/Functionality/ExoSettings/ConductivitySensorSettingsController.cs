/*
 * Reads and writes a conductivity sensor's settings by exchanging protocol requests with the
 * device at a given address. GetConductivitySensorSettings fills a shared
 * ConductivitySensorSettings field with identity data and QC scores, then sends read requests
 * whose replies arrive through exoSettingsGet_handler. The handler writes each parsed reply back
 * into that same field, matched by variable code. Unanswered values stay PositiveInfinity, which
 * is how the read loop knows to ask again. SetConductivitySensorSettings builds write commands for
 * three of the values and sends them in two groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelvoLio.Common;
using VelvoLio.Controller;
using VelvoLio.Models;
using VelvoLio.Models.Domain;
using VelvoLio.Models.Domain.Common;
using VelvoLio.Models.Domain.ExoSettings;
using VelvoLio.Models.ResponseModels;

namespace VelvoLio.Controllers.Functionality.ExoSettings
{
    public partial class ConductivitySensorSettingsController
    {
        /// <summary>
        /// Measurement identifiers sent with each request: this pair goes with the cell constant
        /// and TDS factor, and the next pair goes with the reference temperature and temperature
        /// coefficient.
        /// </summary>
        private int[] exoCondSensorDeviceMeasurement = new int[] { 0, 17 };
        private int[] exoSpCondDeviceMeasurement = new int[] { 0, 24 };

        private EventHandler settingsGetHandler;
        /// <summary>
        /// State shared by the read loop and the reply handler; each call to
        /// GetConductivitySensorSettings replaces it with a new instance.
        /// </summary>
        private VelvoLio.Models.Domain.ExoSettings.ConductivitySensorSettings conductivitySensorSettings;

        private int[] exoDODeviceMeasurement = new int[] { 0, 8 };
        private int[] exoDOSatDeviceMeasurement = new int[] { 0, 9 };

        /// <summary>
        /// Variable codes that serve as the request identifier when sending and as the switch key
        /// when routing replies in exoSettingsGet_handler.
        /// </summary>
        private enum ConductivitySensorSettingsVariable
        {
            CellConstant = 0xEC,
            TDSConversionFactor = 0xEA,
            SpCondTempCo = 0x08,
            ReferenceTemp = 0x18,
        }

        private void exoSettingsGet_handler(object sender, EventArgs e)
        {
            var arg = (GenericDataModel)e;
            // Replies from any other device address are ignored, so a reply from a different
            // sensor cannot overwrite these settings.
            if (arg != null && arg.SourceAddress.IsEqual(exoDeviceInfo.Address))
            {
                if (arg.Response != null && !string.IsNullOrEmpty(arg.Response.ToString()))
                {
                    switch (arg.RequestPacket.Variable)
                    {
                        // The temperature coefficient reply is a list of floats and only its first
                        // element is kept; an empty or null list leaves the field at
                        // PositiveInfinity so the read loop requests it again.
                        case (int)ConductivitySensorSettingsVariable.SpCondTempCo:
                            List<float> tempeactureCoefficient = (List<float>)arg.Response;
                            if (tempeactureCoefficient != null && tempeactureCoefficient.Any())
                            {
                                conductivitySensorSettings.SpCondTempCo = tempeactureCoefficient[0];
                            }

                            break;

                        case (int)ConductivitySensorSettingsVariable.ReferenceTemp:
                            conductivitySensorSettings.ReferenceTemperature = (float)Convert.ToDouble(arg.Response.ToString());
                            break;

                        case (int)ConductivitySensorSettingsVariable.TDSConversionFactor:
                            conductivitySensorSettings.TDSConversionFactor = (float)Convert.ToDouble(arg.Response.ToString());
                            break;

                        case (int)ConductivitySensorSettingsVariable.CellConstant:
                            conductivitySensorSettings.CellConstant = (float)Convert.ToDouble(arg.Response.ToString());
                            break;
                    }

                }
            }
        }
        public ConductivitySensorSettings GetConductivitySensorSettings(AddressDataParamListModel connectedCondSensorSensorInfo)
        {
            if (connectedCondSensorSensorInfo == null)
            {
                return null;
            }
            // exoDeviceInfo holds the address that the reply handler compares against, so it must
            // be set before any request is sent.
            exoDeviceInfo = new AddressDataParamListModel();
            exoDeviceInfo.Address = connectedCondSensorSensorInfo.Address;
            exoDeviceInfo.SerialNumber = connectedCondSensorSensorInfo.SerialNumber;

            conductivitySensorSettings = new ConductivitySensorSettings();

            // Read general IDs:
            conductivitySensorSettings.PortNumber = connectedCondSensorSensorInfo.Port.ToString();
            conductivitySensorSettings.SerialNumber = connectedCondSensorSensorInfo.SerialNumber;
            conductivitySensorSettings.FirmwareVersion = connectedCondSensorSensorInfo.FirmwareVersion;
            conductivitySensorSettings.SensorType = connectedCondSensorSensorInfo.GetHardwareType();

            // Get smart Q score:
            conductivitySensorSettings.CondSmartQCScore = Utility.Instance.GetQCValueFromAddressDataParamListModel(connectedCondSensorSensorInfo, 0x12);          
            conductivitySensorSettings.SpCondSmartQCScore = Utility.Instance.GetQCValueFromAddressDataParamListModel(connectedCondSensorSensorInfo, 0x18);
            conductivitySensorSettings.SalinitySmartQCScore = Utility.Instance.GetQCValueFromAddressDataParamListModel(connectedCondSensorSensorInfo, 0x13);          
            conductivitySensorSettings.nLFCondSmartQCScore = Utility.Instance.GetQCValueFromAddressDataParamListModel(connectedCondSensorSensorInfo, 0x50);         
            
            settingsGetHandler += exoSettingsGet_handler;

            // Initialize object:
            conductivitySensorSettings.TDSConversionFactor = conductivitySensorSettings.CellConstant = conductivitySensorSettings.SpCondTempCo =
            conductivitySensorSettings.ReferenceTemperature = float.PositiveInfinity;

            // Access settings:
            for (int i = 0; i < 3; i++)
            {
                if (conductivitySensorSettings.CellConstant == float.PositiveInfinity)
                {
                    CommunicationController.Instance.CreateAndSendRequest<string>((int)ConductivitySensorSettingsVariable.CellConstant,
                        exoCondSensorDeviceMeasurement, new List<byte>(), exoSettingsGet_handler, connectedCondSensorSensorInfo.Address, 0, 500);
                    // Adds a 50 ms pause after each request, so a full round with all four
                    // requests pending takes at least 200 ms.
                    System.Threading.Thread.Sleep(50);
                }

                if (conductivitySensorSettings.TDSConversionFactor == float.PositiveInfinity)
                {
                    CommunicationController.Instance.CreateAndSendRequest<string>((int)ConductivitySensorSettingsVariable.TDSConversionFactor,
                        exoCondSensorDeviceMeasurement, new List<byte>(), exoSettingsGet_handler, connectedCondSensorSensorInfo.Address, 0, 500);
                    System.Threading.Thread.Sleep(50);
                }

                if (conductivitySensorSettings.ReferenceTemperature == float.PositiveInfinity)
                {
                    CommunicationController.Instance.CreateAndSendRequest<string>((int)ConductivitySensorSettingsVariable.ReferenceTemp,
                         exoSpCondDeviceMeasurement, new List<byte>(), exoSettingsGet_handler, connectedCondSensorSensorInfo.Address, 0, 500);
                    System.Threading.Thread.Sleep(50);
                }
                if (conductivitySensorSettings.SpCondTempCo == float.PositiveInfinity)
                {
                    CommunicationController.Instance.CreateAndSendRequest<string>((int)ConductivitySensorSettingsVariable.SpCondTempCo,
                        exoSpCondDeviceMeasurement, new List<byte>(), exoSettingsGet_handler, connectedCondSensorSensorInfo.Address, 0, 500);
                    System.Threading.Thread.Sleep(50);
                }
            }

            // The result can still hold PositiveInfinity for any value that got no usable reply
            // after three rounds, so callers must check for it.
            return conductivitySensorSettings;
        }

        /// <summary>
        /// To set the Conductivity sensor settings.
        /// </summary>
        /// <param name="conductivitySensorSettings">Conductivity Sensor setting model.</param>
        /// <param name="connectedSensorInfo">Connected sensor info.</param>
        /// <returns>true/false</returns>
        public async Task<bool> SetConductivitySensorSettings(ConductivitySensorSettings conductivitySensorSettings, AddressDataParamListModel connectedSensorInfo)
        {
            try
            {
                if (connectedSensorInfo == null || conductivitySensorSettings == null)
                {
                    return false;
                }

                CommonController commonController = new CommonController();

                var cmndsList = this.GetListOfSetCommandsForSpecificConductivityParam(conductivitySensorSettings, connectedSensorInfo);
                // The reference temperature and temperature coefficient are sent together under
                // the SpCond measurement identifier, before the TDS factor.
                await commonController.ExecuteSetAsync(cmndsList, null, exoSpCondDeviceMeasurement);

                // The TDS factor is sent on its own under the conductivity measurement identifier,
                // as a big-endian float payload.
                var ysipCommand = YSIPUtility.PrepareYSIPCommand(connectedSensorInfo.Address, (int)ConductivitySensorSettingsVariable.TDSConversionFactor, conductivitySensorSettings.TDSConversionFactor.ToBytesBigEndian());
                await commonController.ExecuteSetAsync(new List<YSIPCommandInfo> { ysipCommand }, null, exoCondSensorDeviceMeasurement);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the write commands for the two temperature-related values, each encoding its
        /// float as big-endian bytes addressed to the connected sensor.
        /// </summary>
        private List<YSIPCommandInfo> GetListOfSetCommandsForSpecificConductivityParam(ConductivitySensorSettings conductivitySensorSettings, AddressDataParamListModel connectedSensorInfo)
        {
            return new List<YSIPCommandInfo>
            {
                YSIPUtility.PrepareYSIPCommand(connectedSensorInfo.Address, (int)ConductivitySensorSettingsVariable.ReferenceTemp, conductivitySensorSettings.ReferenceTemperature.ToBytesBigEndian()),
                YSIPUtility.PrepareYSIPCommand(connectedSensorInfo.Address, (int)ConductivitySensorSettingsVariable.SpCondTempCo, conductivitySensorSettings.SpCondTempCo.ToBytesBigEndian()),
            };
        }
    }
}
