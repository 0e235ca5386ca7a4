/*
 * Reads and writes a sonde's settings through the communication controller. GetSondeSettings sends
 * five read requests, each answered through exoSettingsGet_handler, which parses replies from the
 * matching address into the shared sondeSettings object. The method then blocks in a short poll
 * and returns that object. SetSondeSettings builds write commands for the instrument ID and
 * date-time, sends them, then sends the averaging mode as a separate command. Replies are matched
 * by variable number, so the numbers in the requests, the handler cases and SondeSettingsVariable
 * must agree.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelvoLio.Common;
using VelvoLio.Controller;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models;
using VelvoLio.Models.Domain.Common;
using VelvoLio.Models.Domain.ExoSettings;
using VelvoLio.Models.ResponseModels;
using Xamarin.Forms;
using static VelvoLio.Common.ByteExtensions;

namespace VelvoLio.Controllers.Functionality.ExoSettings
{
    public partial class SondeSettingsController
    {
        /// <summary>
        /// Variable numbers used when building write commands; the read path uses the same numbers
        /// as literals in its requests and handler cases.
        /// </summary>
        private enum SondeSettingsVariable
        {
            InstrumentID = 253,
            AveragingMode = 41,
            SondeDateTime = 249,
            SondeMemory = 246,
            SondeBattery = 244,

        }

        /// <summary>
        /// Device and measurement pair sent with most requests; averaging mode (41) is read and
        /// written with commonDeviceAndMeasurement instead.
        /// </summary>
        private int[] exoSondeDeviceMeasurement = { 000000,000001 };
        private int[] commonDeviceAndMeasurement = { 0x0, 0x0 };
        private EventHandler settingsGetHandler;
        private EventHandler settingsSetHandler;
        /// <summary>
        /// Filled in place by exoSettingsGet_handler as replies arrive and replaced by each
        /// GetSondeSettings call, so a reply handled after a new call lands in the new object.
        /// </summary>
        private SondeSettings sondeSettings;

        private void exoSettingsSet_handler(object sender, EventArgs e)
        {
        }

        private void exoSettingsGet_handler(object sender, EventArgs e)
        {
            var data = e as GenericDataModel;
            // Replies from any other address are ignored, so only the sonde stored in exoGoInfo by
            // GetSondeSettings can update sondeSettings.
            if (data != null && data.SourceAddress.IsEqual(exoGoInfo.Address))
            {
                var variable = data.RequestPacket.Variable;
                switch (variable)
                {
                    case 41:
                        {
                            // The reply text selects the mode; any value outside "0" to "3" leaves
                            // SondeAveragingMode unchanged.
                            switch (data.Response.ToString())
                            {
                                case "0":
                                    sondeSettings.SondeAveragingMode = AveragingMode.None;
                                    break;
                                case "1":
                                    sondeSettings.SondeAveragingMode = AveragingMode.Noisy;
                                    break;
                                case "2":
                                    sondeSettings.SondeAveragingMode = AveragingMode.Rapid;
                                    break;
                                case "3":
                                    sondeSettings.SondeAveragingMode = AveragingMode.Quiet;
                                    break;
                            }

                        }

                        break;
                    case 249:

                        // The reply is seconds since the epoch date, e.g. "3600" gives the epoch
                        // date plus one hour; non-numeric text makes Convert.ToInt64 throw.
                        sondeSettings.SondeDateTime = EpochDateUtility.GetEpochDate().AddSeconds(Convert.ToInt64(data.Response.ToString()));
                        break;
                    case 244:
                        {
                            sondeSettings.RemainingBatteryPercentage = data.Response.ToString();
                        }
                        break;
                    case 253:
                        {
                            // The as cast yields null when the reply is not a string.
                            sondeSettings.InstrumentID = data.Response as string;
                        }
                        break;
                    case 246:
                        {
                            if (data.Response != null && !string.IsNullOrEmpty(data.Response.ToString()))
                            {
                                // Rounded to two decimals, e.g. "87.456" becomes 87.46; a null or
                                // empty reply keeps the previous value.
                                sondeSettings.RemainingMemoryPercentage =(float)Math.Round(Convert.ToSingle(data.Response.ToString()),2);
                            }
                        }
                        break;

                    default:
                        break;
                }
            }

        }

        public SondeSettings GetSondeSettings(AddressDataParamListModel connectedSondeInfo)
        {
            if(connectedSondeInfo == null)
            {
                return null;
            }
            // exoSettingsGet_handler compares replies against this address, so it must be set
            // before the requests go out.
            exoGoInfo = new AddressDataParamListModel();
            exoGoInfo.Address = connectedSondeInfo.Address;
            exoGoInfo.SerialNumber = connectedSondeInfo.SerialNumber;
            sondeSettings = new SondeSettings();
            sondeSettings.SerialNumber = connectedSondeInfo.SerialNumber;
            sondeSettings.FirmwareVersion = connectedSondeInfo.FirmwareVersion;
            sondeSettings.SondeType = connectedSondeInfo.GetHardwareType();
            settingsGetHandler += exoSettingsGet_handler;
            // Each request passes exoSettingsGet_handler as its reply callback; battery is
            // requested last, and WaitingForResponse treats the arrival of that value as the end
            // of the wait.
            CommunicationController.Instance.CreateAndSendRequest<string>(253, exoSondeDeviceMeasurement, new List<byte>(), exoSettingsGet_handler, connectedSondeInfo.Address, 0, 500); //instrumentID
            CommunicationController.Instance.CreateAndSendRequest<string>(41, commonDeviceAndMeasurement, new List<byte>(), exoSettingsGet_handler, connectedSondeInfo.Address, 0, 500); //averagingmode
            CommunicationController.Instance.CreateAndSendRequest<string>(249, exoSondeDeviceMeasurement, new List<byte>(), exoSettingsGet_handler, connectedSondeInfo.Address, 0, 500); //datetime
            CommunicationController.Instance.CreateAndSendRequest<string>(246, exoSondeDeviceMeasurement, new List<byte>(), exoSettingsGet_handler, connectedSondeInfo.Address, 0, 500); //memory
            CommunicationController.Instance.CreateAndSendRequest<string>(244, exoSondeDeviceMeasurement, new List<byte>(), exoSettingsGet_handler, connectedSondeInfo.Address, 0, 500); //battery

            WaitingForResponse();

            // Any field whose reply has not arrived by this point is still unset in the returned
            // object.
            return sondeSettings;
        }

        public async Task<bool> SetSondeSettings(SondeSettings sondeSettingsToSet, AddressDataParamListModel connectedSondeInfo)
        {
            try
            {
                if (connectedSondeInfo == null || sondeSettingsToSet == null)
                {
                    return false;
                }
                settingsSetHandler = new EventHandler(exoSettingsSet_handler);
                CommonController commonController = new CommonController();
                // The instrument ID and date-time go out in one batch with
                // exoSondeDeviceMeasurement.
                var commands = GetListOfSetCommandsForSondeSettings(sondeSettingsToSet, connectedSondeInfo.Address);

                await commonController.ExecuteSetAsync(commands, new EventHandler(exoSettingsSet_handler), exoSondeDeviceMeasurement);

                // Averaging mode is sent only when known, as a single byte holding the enum value,
                // with commonDeviceAndMeasurement to match how it is read.
                if (sondeSettingsToSet.SondeAveragingMode != AveragingMode.Unknown)
                {
                    var commandToSetAverageingMode = YSIPUtility.PrepareYSIPCommand(connectedSondeInfo.Address, (int)SondeSettingsVariable.AveragingMode, new byte[] { (byte)sondeSettingsToSet.SondeAveragingMode });
                    await commonController.ExecuteSetAsync(new List<YSIPCommandInfo>() { commandToSetAverageingMode }, new EventHandler(exoSettingsSet_handler), commonDeviceAndMeasurement);
                }



                return true;
            }
            catch (Exception)
            {
                // Any exception from building or sending the commands is reported as false rather
                // than thrown.
                return false;
            }
        }

        private void WaitingForResponse()
        {
            var responseWaitCounts = 0;

            // Polls up to 10 times at 50 ms each, about half a second in total, and ends early
            // once the battery reply has set RemainingBatteryPercentage.
            while (responseWaitCounts < 10)
            {
                if (!(string.IsNullOrEmpty(sondeSettings.RemainingBatteryPercentage)))
                {
                    break;
                }
                responseWaitCounts++;
                System.Threading.Thread.Sleep(50);

            }
        }

        private List<YSIPCommandInfo> GetListOfSetCommandsForSondeSettings(SondeSettings sondeSettingsToSet, byte[] connectedSondeInfoAddress)
        {
            // The instrument ID is always included, encoded as big-endian UTF-16 text.
            List<YSIPCommandInfo> commands = new List<YSIPCommandInfo>();
            //InstrumentID
            commands.Add(YSIPUtility.PrepareYSIPCommand(connectedSondeInfoAddress, (int)SondeSettingsVariable.InstrumentID, Utility.Instance.GetBytesFromStringAsPerEndcoding(sondeSettingsToSet.InstrumentID, System.Text.Encoding.BigEndianUnicode))); //253

            //SondeDateTime
            if (sondeSettingsToSet.SondeDateTime.Year >= EpochDateUtility.GetEpochDate().Year)
            {
                // Only dates in or after the epoch year are sent; the elapsed seconds become four
                // big-endian bytes, e.g. 100 seconds gives 00 00 00 64.
                uint commandValue = (uint)EpochDateUtility.GetElapsedSecondsFromEpoch(sondeSettingsToSet.SondeDateTime);
                commands.Add(YSIPUtility.PrepareYSIPCommand(connectedSondeInfoAddress, (int)SondeSettingsVariable.SondeDateTime, commandValue.ToBytesBigEndian())); //249
            }
            return commands;
        }
    }
}
