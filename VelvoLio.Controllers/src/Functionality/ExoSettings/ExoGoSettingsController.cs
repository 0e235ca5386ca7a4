/*
 * Reads and writes a device's instrument ID, clock, GPS flag and auto shut-off time through the
 * device communication controller. GetExoGoSettings seeds a settings object from the connection
 * info and the live battery level, then sends one read request per device-held field. It then
 * polls for roughly half a second while exoSettingsGet_handler fills fields as responses arrive.
 * SetExoGoSettings turns a settings object into write commands, encoding each value in its byte
 * form, and runs them through CommonController.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using VelvoLio.Common;
using VelvoLio.Controller;
using VelvoLio.Models;
using VelvoLio.Models.Domain;
using VelvoLio.Models.Domain.Common;
using VelvoLio.Models.Domain.Enums;
using VelvoLio.Models.Domain.ExoSettings;
using VelvoLio.Models.ResponseModels;

namespace VelvoLio.Controllers.Functionality.ExoSettings
{
    public partial class ExoGoSettingsController
    {
        EventHandler settingsGetHandler;
        EventHandler settingsSetHandler;
        ExoGoSettings exogoSettings;

        /// <summary>
        /// Variable codes shared by reads and writes. The handler's case labels repeat these values
        /// as literals, so the two must stay in step.
        /// </summary>
        private enum ExoGoSettingsVariable
        {
            InstrumentID = 0xFF,
            EXODateTime = 0xE0,
            GPSEnabled = 0xEA,
            AutoShutTime = 0xFC
        }

        void exoSettingsGet_handler(object sender, EventArgs e)
        {
            var data = (GenericDataModel)e;

            // Ignores null arguments and responses from any address other than the one stored by
            // GetExoGoSettings.
            if (data == null || !data.SourceAddress.IsEqual(exoGoInfo.Address))
            {
                return;
            }

            switch (data.RequestPacket.Variable)
            {
                case 0xE0:
                    // The response text is a count of seconds added to the epoch date from
                    // EpochDateUtility. For example, "3600" gives one hour after that date.
                    // Non-numeric text throws.
                    exogoSettings.EXOCurrentTime = EpochDateUtility.GetEpochDate().AddSeconds(Convert.ToInt64(data.Response.ToString()));
                    break;
                case 0xEA:
                    exogoSettings.GPSEnabled = data.Response.ToString().Equals("1") == true;
                    break;
                case 0xFC:
                    // Minutes come back as text. 0 means auto shut-off is off, and any positive
                    // value turns the enabled flag on.
                    exogoSettings.AutoShutOffTimeInMinute = Convert.ToInt32(data.Response.ToString());
                    exogoSettings.AutoShutOffEnabled = exogoSettings.AutoShutOffTimeInMinute > 0 ? true : false;
                    break;                
                case 0xFF:
                    // The as-cast leaves InstrumentID null if the response is not a string.
                    // WaitingForResponse then keeps polling until its limit.
                    exogoSettings.InstrumentID = data.Response as string;
                    break;
                default:
                    break;
            }           
        }

        void exoSettingsSet_handler(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Measurement identifier array passed with each read request and with the batch write.
        /// </summary>
        private int[] exoGODeviceMeasurement = new int[] { 0xFF, (int)0x01 };

        public ExoGoSettingsController()
        {
        }

        public ExoGoSettings GetExoGoSettings(AddressDataParamListModel connectedExoGoInfo)
        {
            if (connectedExoGoInfo == null)
            {
                return null;
            }

            // To be use by success Handler
            exoGoInfo = new AddressDataParamListModel();
            // Must be in place before the requests below are sent, since the handler filters every
            // response on this address.
            exoGoInfo.Address = connectedExoGoInfo.Address;
            exoGoInfo.SerialNumber = connectedExoGoInfo.SerialNumber;

            // Settings that we have
            exogoSettings = new ExoGoSettings()
            {
                SerialNumber = connectedExoGoInfo.SerialNumber,
                FirmwareVersion = connectedExoGoInfo.FirmwareVersion,
                RemainingBatteryPercentage = LiveDataController.Instance.BatteryPercentage,
                BarometerSmartQCScore = (QCValue)connectedExoGoInfo.QCValue
            };

            settingsGetHandler += exoSettingsGet_handler;

            // Update other details by sending request to device
            CommunicationController.Instance.CreateAndSendRequest<string>((int)ExoGoSettingsVariable.EXODateTime, exoGODeviceMeasurement, new List<byte>(), new EventHandler(exoSettingsGet_handler), connectedExoGoInfo.Address);
            CommunicationController.Instance.CreateAndSendRequest<string>((int)ExoGoSettingsVariable.GPSEnabled, exoGODeviceMeasurement, new List<byte>(), new EventHandler(exoSettingsGet_handler), connectedExoGoInfo.Address);
            CommunicationController.Instance.CreateAndSendRequest<string>((int)ExoGoSettingsVariable.AutoShutTime, exoGODeviceMeasurement, new List<byte>(), new EventHandler(exoSettingsGet_handler), connectedExoGoInfo.Address);
            CommunicationController.Instance.CreateAndSendRequest<string>((int)ExoGoSettingsVariable.InstrumentID, exoGODeviceMeasurement, new List<byte>(), new EventHandler(exoSettingsGet_handler), connectedExoGoInfo.Address);

            // Blocks until InstrumentID is filled or the wait runs out. The other fields are not
            // checked, so they may still be unset when the object is returned.
            WaitingForResponse();

            return exogoSettings;
        }

        private void WaitingForResponse()
        {
            // Polls at most 10 times with 50 ms sleeps, about 500 ms in all, and stops early as
            // soon as InstrumentID is non-null.
            int count = 0;
            while (count < 10)
            {
                if (exogoSettings.InstrumentID != null)
                {
                    break;
                }
                else
                {
                    count++;
                    System.Threading.Thread.Sleep(50);
                }
            }
        }

        /// <summary>
        /// Returns false on null input or on any exception from building or running the commands.
        /// Returns true after ExecuteSetAsync completes.
        /// </summary>
        public async Task<bool> SetExoGoSettings(ExoGoSettings exoGOSettingsToSet, AddressDataParamListModel connectedExoGoInfo)
        {
            try
            {
                if (connectedExoGoInfo == null || exoGOSettingsToSet == null)
                {
                    return false;
                }

                settingsSetHandler = new EventHandler(exoSettingsSet_handler);

                var commandController = new CommonController();
                var listOfSetMessages = GetListOfSetCommandsForExoGoSettings(exoGOSettingsToSet, connectedExoGoInfo.Address);

                await commandController.ExecuteSetAsync(listOfSetMessages, new EventHandler(exoSettingsSet_handler), exoGODeviceMeasurement);                
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        private List<YSIPCommandInfo> GetListOfSetCommandsForExoGoSettings(ExoGoSettings exoGOSettingsToSet, byte[] exogoAddress)
        {
            var list = new List<YSIPCommandInfo>();

            // The instrument ID is sent as UTF-16 big-endian bytes, two per character for basic
            // characters.
            list.Add(Common.YSIPUtility.PrepareYSIPCommand(exogoAddress, (int)ExoGoSettingsVariable.InstrumentID, Common.Utility.Instance.GetBytesFromStringAsPerEndcoding(exoGOSettingsToSet.InstrumentID, System.Text.Encoding.BigEndianUnicode)));
            list.Add(Common.YSIPUtility.PrepareYSIPCommand(exogoAddress, (int)ExoGoSettingsVariable.GPSEnabled, exoGOSettingsToSet.GPSEnabled == true ? new byte[] { 0x01 } : new byte[] { 0 }));

            // The shut-off time travels as one byte, so the int is cut to its low 8 bits: 30 sends
            // 30, but 300 sends 44. A disabled shut-off sends 0 regardless of the stored minutes.
            if (exoGOSettingsToSet.AutoShutOffEnabled == true)
            {
                byte[] convertedAutoShutOffTime = new byte[1]{(byte)exoGOSettingsToSet.AutoShutOffTimeInMinute};                
                list.Add(Common.YSIPUtility.PrepareYSIPCommand(exogoAddress, (int)ExoGoSettingsVariable.AutoShutTime, convertedAutoShutOffTime));
            }
            else
            {
                list.Add(Common.YSIPUtility.PrepareYSIPCommand(exogoAddress, (int)ExoGoSettingsVariable.AutoShutTime, new byte[] { 0 }));
            }

            // The clock is written only when its year is at or after the epoch year, so a default
            // DateTime (year 1) is left out of the batch. Elapsed seconds are cast to UInt32 and
            // sent as four bytes from ToBytesBigEndian.
            if (exoGOSettingsToSet.EXOCurrentTime.Year >= EpochDateUtility.GetEpochDate().Year)
            {
                var converted = (UInt32)(EpochDateUtility.GetElapsedSecondsFromEpoch(exoGOSettingsToSet.EXOCurrentTime));
                list.Add(Common.YSIPUtility.PrepareYSIPCommand(exogoAddress, (int)ExoGoSettingsVariable.EXODateTime, converted.ToBytesBigEndian()));
            }

            return list;
        }
    }
}
