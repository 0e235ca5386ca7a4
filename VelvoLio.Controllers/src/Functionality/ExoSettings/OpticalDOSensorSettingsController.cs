/*
 * Reads a sensor's cap serial number, cap replacement date and three coefficient lists into an
 * OpticalDOSensorSettings object, and writes them back from hex K values guarded by a KC checksum.
 * GetODOSensorSettings resets the shared opticalDOSensorSettings field to sentinel values,
 * registers exoSettingsGet_handler, and re-sends read requests for whatever is still at its
 * sentinel, up to three passes. The handler accepts only replies from exoDeviceInfo's address,
 * fills the field, takes K1 to K4, K6 and K7 from the packet data, and derives K5 from the cap
 * serial. SetODOSensorSettings checks the K values against CalculateKCValue, folds them back into
 * the coefficient lists and sends two write batches. K5 and the cap serial number convert to each
 * other through the two serial helpers.
 */
using VelvoLio.Common;
using VelvoLio.Controller;
using VelvoLio.Models;
using VelvoLio.Models.Domain.Common;
using VelvoLio.Models.Domain.ExoSettings;
using VelvoLio.Models.ResponseModels;
using VelvoLio.Models.ResponseModels.ResponseItems.CommonItems;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace VelvoLio.Controllers.Functionality.ExoSettings
{
    public partial class OpticalDOSensorSettingsController
    {
        ///<summary>
        ///To hold variables used for creating YSIP commands
        ///</summary>
        enum OpticalDOSensorSettingsVariable
        {
            /// <summary>
            /// Each value is the variable id given to CreateAndSendRequest or PrepareYSIPCommand,
            /// and exoSettingsGet_handler matches RequestPacket.Variable against these same values
            /// to decide which field a reply fills.
            /// </summary>
            MembraneSN = 0xFD,
            MembraneReplDate = 0xEF,
            Coeff = 0xFF,
            UserCalCoeff = 0x05,
            TempcoCoeff = 0x08
        };
        /// <summary>
        /// MembraneReplDate, Coeff and MembraneSN use this measurement array, both when read and
        /// when written.
        /// </summary>
        int[] exoODOSensorDeviceMeasurement = { (int)ExoDeviceMeasurement.Exo_GetAllValues, (int)ExoDeviceMeasurement.Exo_ODOSensor };
        /// <summary>
        /// UserCalCoeff and TempcoCoeff are read and written with this array, which is why
        /// SetODOSensorSettings sends those two in their own batch.
        /// </summary>
        int[] exoODOSatSensorDeviceMeasurement = { (int)ExoDeviceMeasurement.Exo_GetAllValues, (int)ExoDeviceMeasurement.Exo_ODOSatSensor };

        ///<summary>
        ///Handler used to receive the settings information
        ///</summary>
        EventHandler settingsGetHandler;
        ///<summary>
        ///Handler used to perform actions after setting the settings
        ///</summary>
        EventHandler settingsSetHandler;
        ///<summary>
        ///To maintain information o optical sensor settings
        ///</summary>
        OpticalDOSensorSettings opticalDOSensorSettings;

        void exoSettingsSet_handler(object sender, EventArgs e)
        {
        }

        ///<summary>
        /// To get K5 value from DO Cap serial number
        ///</summary>
        private string GetK5ValueFromDOCapSerialNumber(string DOCapSerialNumber)
        {
            string lvechs_characterRef = "_ABCDEFGHJKLM";
            // Only a 9-character serial is converted; null, empty or any other length yields an
            // empty K5. Non-digit characters in the model or serial parts make Convert.ToInt32
            // throw.
            if (string.IsNullOrEmpty(DOCapSerialNumber) || DOCapSerialNumber.Length != 9)
            {
                return string.Empty;
            }

            string lvhs_hexaDecimalStr = string.Empty;
            string lvhs_modelNumberHex = Convert.ToInt32(DOCapSerialNumber.Substring(0, 2)).ToString("X");
            // The third character is replaced by its index in the reference string, written as
            // hex.
            string lvhs_characterCapHex = lvechs_characterRef.IndexOf((DOCapSerialNumber.Substring(2, 1))).ToString("X");
            string lvhs_modelserialnumberHex = Convert.ToInt32(DOCapSerialNumber.Substring(3, DOCapSerialNumber.Length - 3)).ToString("X");
            // Example: "34B000010" gives model 34 as "22", 'B' at index 2 as "2", and serial 10 as
            // "A" padded to "0000A", so K5 is "2220000A".
            return lvhs_characterCapHex + lvhs_modelNumberHex.PadLeft(2, '0') + lvhs_modelserialnumberHex.PadLeft(5, '0');

        }

        ///<summary>
        /// To DO Cap serial number from K5 value
        ///</summary>
        private static string GetDOCapSerialNumberK5Value(string K5)
        {
            string lvechs_characterRef = "_ABCDEFGHJKLM";
            // Reads back the K5 layout: hex digit 0 is an index into the reference string, hex
            // digits 1-2 are the model, and hex digits 3-7 are the serial. K5 must be at least 8
            // characters long, otherwise Substring throws. The decimal parts are zero-padded to the
            // 9-character layout GetK5ValueFromDOCapSerialNumber reads, so "10C00159" gives "12A000345".
            int lvint_characterCapHex = int.Parse(K5.Substring(0, 1), System.Globalization.NumberStyles.HexNumber);
            int lvint_modelNumberHex = int.Parse(K5.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
            int lvint_modelserialnumberHex = int.Parse(K5.Substring(3, 5), System.Globalization.NumberStyles.HexNumber);
            // The first hex digit must index a character inside the reference string or Substring
            // throws; SetODOSensorSettings catches that and returns false.
            return lvint_modelNumberHex.ToString("D2") + lvechs_characterRef.Substring(lvint_characterCapHex, 1) + lvint_modelserialnumberHex.ToString("D6");
        }

        ///<summary>
        /// To wait till the response is received for all read commands
        ///</summary>
        void WaitingForResponse()
        {
            // Polls at most 10 times, 50 ms apart (about half a second), and stops as soon as the
            // cap serial number, the last value GetODOSensorSettings requests in each pass, is
            // non-empty.
            for (int i = 0; i < 10; i++)
            {
                if (!string.IsNullOrEmpty(this.opticalDOSensorSettings.DOCapSerialNumber))
                {
                    break;
                }
                Thread.Sleep(50);
            }
        }

        ///<summary>
        ///This event handler will set the setting property object with valid information
        ///</summary>
        void exoSettingsGet_handler(object sender, EventArgs e)
        {
            // A direct cast, so EventArgs that are not a GenericDataModel throw
            // InvalidCastException instead of becoming null.
            GenericDataModel dataModel = (GenericDataModel)e;
            // Replies from other addresses are ignored; GetODOSensorSettings sets exoDeviceInfo
            // before any request goes out.
            if (dataModel != null && dataModel.SourceAddress.IsEqual(exoDeviceInfo.Address))
            {
                var commandID = dataModel.RequestPacket.Variable;
                switch (commandID)
                {
                    case (int)OpticalDOSensorSettingsVariable.MembraneSN:
                        // Storing the serial ends WaitingForResponse's polling and stops the retry
                        // loop from asking again; K5 is derived at once and is empty if the reply
                        // is not 9 characters.
                        opticalDOSensorSettings.DOCapSerialNumber = dataModel.Response.ToString();
                        opticalDOSensorSettings.K5 = GetK5ValueFromDOCapSerialNumber(opticalDOSensorSettings.DOCapSerialNumber);
                        break;
                    case (int)OpticalDOSensorSettingsVariable.MembraneReplDate:
                        // The reply is taken as whole seconds added to the date from
                        // EpochDateUtility; until this case runs, CapSettingsLastUpdated stays at
                        // DateTime.MinValue and the retry loop keeps requesting it.
                        opticalDOSensorSettings.CapSettingsLastUpdated = EpochDateUtility.GetEpochDate().AddSeconds(Convert.ToInt32(dataModel.Response));
                        break;
                    case (int)OpticalDOSensorSettingsVariable.UserCalCoeff:
                        var userCalCoefficientsValues = (List<float>)dataModel.Response;
                        // Null or empty lists are not stored, so the list stays null and
                        // GetODOSensorSettings asks again on its next pass.
                        if (userCalCoefficientsValues != null && userCalCoefficientsValues.Any())
                        {
                            opticalDOSensorSettings.ListOfUserCalCoeff = userCalCoefficientsValues;
                            // DOGain is the second value, so a reply needs at least two floats
                            // here or the index throws.
                            opticalDOSensorSettings.DOGain = userCalCoefficientsValues[1].ToString();
                            // K1 is the first four data bytes as uppercase hex with the dashes of
                            // BitConverter.ToString removed, so bytes 3F 80 00 00 become
                            // "3F800000".
                            var userCalCoefficientsK1 = dataModel.RequestPacket.Data.Skip(0).Take(4).ToArray();
                            opticalDOSensorSettings.K1 = BitConverter.ToString(userCalCoefficientsK1).Replace("-", String.Empty);
                        }
                        break;
                    case (int)OpticalDOSensorSettingsVariable.Coeff:
                        var coefficientValues = (List<float>)dataModel.Response;
                        if (coefficientValues != null && coefficientValues.Any())
                        {
                            opticalDOSensorSettings.ListOfCoeff = coefficientValues;
                            // Coeff carries four 4-byte values; bytes 0-3 get no K value, while
                            // bytes 4-7, 8-11 and 12-15 become K2, K3 and K4, matching the
                            // elements 1 to 3 that SetODOSensorSettings overwrites.
                            var coefficientsK2 = dataModel.RequestPacket.Data.Skip(4).Take(4).ToArray();
                            opticalDOSensorSettings.K2 = BitConverter.ToString(coefficientsK2).Replace("-", String.Empty);

                            var coefficientsK3 = dataModel.RequestPacket.Data.Skip(8).Take(4).ToArray();
                            opticalDOSensorSettings.K3 = BitConverter.ToString(coefficientsK3).Replace("-", String.Empty);

                            var coefficientsK4 = dataModel.RequestPacket.Data.Skip(12).Take(4).ToArray();
                            opticalDOSensorSettings.K4 = BitConverter.ToString(coefficientsK4).Replace("-", String.Empty);
                        }
                        break;
                    case (int)OpticalDOSensorSettingsVariable.TempcoCoeff:
                        var tempCoeffCoefficientValues = (List<float>)dataModel.Response;
                        if (tempCoeffCoefficientValues != null && tempCoeffCoefficientValues.Any())
                        {
                            opticalDOSensorSettings.ListOfTempCoeff = tempCoeffCoefficientValues;
                            // Bytes 0-3 become K6 and bytes 4-7 become K7, matching the two list
                            // elements SetODOSensorSettings replaces.
                            var tempCoeffCoefficientsK6 = dataModel.RequestPacket.Data.Skip(0).Take(4).ToArray();
                            opticalDOSensorSettings.K6 = BitConverter.ToString(tempCoeffCoefficientsK6).Replace("-", String.Empty);

                            var tempCoeffCoefficientsK7 = dataModel.RequestPacket.Data.Skip(4).Take(4).ToArray();
                            opticalDOSensorSettings.K7 = BitConverter.ToString(tempCoeffCoefficientsK7).Replace("-", String.Empty);
                        }
                        break;
                    // Replies for any other variable id leave the settings untouched.
                    default:
                        break;
                }
            }
        }

        ///<summary>
        ///To get the optical sensor settings of connected sensor
        ///</summary>
        public OpticalDOSensorSettings GetODOSensorSettings(AddressDataParamListModel connectedODOSensorInfo)
        {
            // Returns null without sending anything when no sensor is given.
            if (connectedODOSensorInfo == null)
            {
                return null;
            }

            // The handler compares reply addresses against this copy, so it has to be set before
            // the handler is registered and requests are sent.
            exoDeviceInfo = new AddressDataParamListModel();
            exoDeviceInfo.Address = connectedODOSensorInfo.Address;
            exoDeviceInfo.SerialNumber = connectedODOSensorInfo.SerialNumber;

            // A new object per call; the handler writes into whichever object the field holds when
            // a reply arrives.
            opticalDOSensorSettings = new OpticalDOSensorSettings();
            opticalDOSensorSettings.PortNumber = connectedODOSensorInfo.Port.ToString();
            opticalDOSensorSettings.SerialNumber = connectedODOSensorInfo.SerialNumber;
            opticalDOSensorSettings.FirmwareVersion = connectedODOSensorInfo.FirmwareVersion;
            opticalDOSensorSettings.SensorType = connectedODOSensorInfo.GetHardwareType();
            opticalDOSensorSettings.DOLocalSmartQCScore = Utility.Instance.GetQCValueFromAddressDataParamListModel(connectedODOSensorInfo, (int)ExoMeasurementType.DOLocal);
            opticalDOSensorSettings.DOMgLSmartQCScore = Utility.Instance.GetQCValueFromAddressDataParamListModel(connectedODOSensorInfo, (int)ExoMeasurementType.DOMgL);
            opticalDOSensorSettings.DOSatSmartQCScore = Utility.Instance.GetQCValueFromAddressDataParamListModel(connectedODOSensorInfo, (int)ExoMeasurementType.DOSat);

            //register handler
            this.settingsGetHandler += exoSettingsGet_handler;

            // Sentinels the loop below checks: a MinValue date, null lists and an empty serial
            // each mean the value has not been received yet.
            opticalDOSensorSettings.CapSettingsLastUpdated = DateTime.MinValue;
            opticalDOSensorSettings.ListOfTempCoeff = opticalDOSensorSettings.ListOfUserCalCoeff = opticalDOSensorSettings.ListOfCoeff = null;
            opticalDOSensorSettings.DOCapSerialNumber = string.Empty;
            // Up to three passes; each pass re-sends only the requests whose value is still at its
            // sentinel and sleeps 50 ms after each, so a sensor that never answers costs 15
            // requests and about 750 ms of sleeping.
            for (int loopCount = 0; loopCount < 3; loopCount++)
            {
                //retry in case we do not receive all the values
                if (opticalDOSensorSettings.CapSettingsLastUpdated == DateTime.MinValue)
                {
                    CommunicationController.Instance.CreateAndSendRequest<string>((int)OpticalDOSensorSettingsVariable.MembraneReplDate,
                        exoODOSensorDeviceMeasurement, new List<byte>(), this.settingsGetHandler, connectedODOSensorInfo.Address);
                    Thread.Sleep(50);
                }

                if (opticalDOSensorSettings.ListOfCoeff == null)
                {
                    CommunicationController.Instance.CreateAndSendRequest<string>((int)OpticalDOSensorSettingsVariable.Coeff,
                        exoODOSensorDeviceMeasurement, new List<byte>(), this.settingsGetHandler, connectedODOSensorInfo.Address);
                    Thread.Sleep(50);
                }

                if (opticalDOSensorSettings.ListOfUserCalCoeff == null)
                {
                    CommunicationController.Instance.CreateAndSendRequest<string>((int)OpticalDOSensorSettingsVariable.UserCalCoeff,
                        exoODOSatSensorDeviceMeasurement, new List<byte>(), this.settingsGetHandler, connectedODOSensorInfo.Address);
                    Thread.Sleep(50);
                }

                if (opticalDOSensorSettings.ListOfTempCoeff == null)
                {
                    CommunicationController.Instance.CreateAndSendRequest<string>((int)OpticalDOSensorSettingsVariable.TempcoCoeff,
                         exoODOSatSensorDeviceMeasurement, new List<byte>(), this.settingsGetHandler, connectedODOSensorInfo.Address);
                    Thread.Sleep(50);
                }

                if (string.IsNullOrEmpty(opticalDOSensorSettings.DOCapSerialNumber))
                {
                    CommunicationController.Instance.CreateAndSendRequest<string>((int)OpticalDOSensorSettingsVariable.MembraneSN,
                        exoODOSensorDeviceMeasurement, new List<byte>(), this.settingsGetHandler, connectedODOSensorInfo.Address);
                    Thread.Sleep(50);
                }
            }
            // Returned with whatever was filled; fields whose reply never arrived keep their
            // sentinel, and their K values stay unset.
            return opticalDOSensorSettings;
        }
        ///<summary>
        ///To set the optical sensor settings of connected sensor
        ///</summary>
        public async Task<bool> SetODOSensorSettings(OpticalDOSensorSettings opticalDOSensorSettingsToSet, AddressDataParamListModel connectedSensorInfo)
        {
            try
            {
                // Missing inputs, failed checks and exceptions from any step below all end in
                // false rather than a throw.
                if (connectedSensorInfo == null || opticalDOSensorSettingsToSet == null)
                {
                    return false;
                }

                // All eight hex values, K1 to K7 plus KC, must be non-empty.
                if (string.IsNullOrEmpty(opticalDOSensorSettingsToSet.K1) || string.IsNullOrEmpty(opticalDOSensorSettingsToSet.K2) ||
                   string.IsNullOrEmpty(opticalDOSensorSettingsToSet.K3) || string.IsNullOrEmpty(opticalDOSensorSettingsToSet.K4) ||
                    string.IsNullOrEmpty(opticalDOSensorSettingsToSet.K5) || string.IsNullOrEmpty(opticalDOSensorSettingsToSet.K6) || string.IsNullOrEmpty(opticalDOSensorSettingsToSet.K7) || string.IsNullOrEmpty(opticalDOSensorSettingsToSet.KC))
                {
                    return false;
                }

                //Calculate KC and compare with the given value
                if (!CalculateKCValue(opticalDOSensorSettingsToSet.K1, opticalDOSensorSettingsToSet.K2, opticalDOSensorSettingsToSet.K3, opticalDOSensorSettingsToSet.K4,
                    opticalDOSensorSettingsToSet.K5, opticalDOSensorSettingsToSet.K6, opticalDOSensorSettingsToSet.K7).Equals(opticalDOSensorSettingsToSet.KC))
                {
                    // Reached when KC differs from the computed checksum. The compare is an exact
                    // string match, so KC must be the uppercase form; if CalculateKCValue returns
                    // null, the Equals call throws and the catch returns false.
                    return false;
                }

                var commonController = new CommonController();

                //Set all write commands for the settings
                var deviceSettingsCommands = new List<YSIPCommandInfo>();

                // Only element 0 of the three user-cal values is replaced, by K1 decoded as a
                // float, so the caller's list changes in place; a null list throws and yields
                // false, and any other count skips this write silently.
                if (opticalDOSensorSettingsToSet.ListOfUserCalCoeff.Count == 3)
                {
                    opticalDOSensorSettingsToSet.ListOfUserCalCoeff[0] = Utility.Instance.GetFloatValueFromHexString(opticalDOSensorSettingsToSet.K1);
                    deviceSettingsCommands.Add(GetListOfSetCommandsForSensorSettings(opticalDOSensorSettingsToSet.ListOfUserCalCoeff,
                       OpticalDOSensorSettingsVariable.UserCalCoeff, connectedSensorInfo.Address));

                }

                // Both temperature coefficients are replaced by K6 and K7; as above, a different
                // count skips this write.
                if (opticalDOSensorSettingsToSet.ListOfTempCoeff.Count == 2)
                {
                    opticalDOSensorSettingsToSet.ListOfTempCoeff[0] = Utility.Instance.GetFloatValueFromHexString(opticalDOSensorSettingsToSet.K6);
                    opticalDOSensorSettingsToSet.ListOfTempCoeff[1] = Utility.Instance.GetFloatValueFromHexString(opticalDOSensorSettingsToSet.K7);
                    deviceSettingsCommands.Add(GetListOfSetCommandsForSensorSettings(opticalDOSensorSettingsToSet.ListOfTempCoeff,
                        OpticalDOSensorSettingsVariable.TempcoCoeff, connectedSensorInfo.Address));
                }

                // First batch: user-cal and temperature coefficients go with the ODOSat
                // measurement array, the same one used to read them.
                await commonController.ExecuteSetAsync(deviceSettingsCommands, null, exoODOSatSensorDeviceMeasurement);
                // Cleared so the second batch does not resend the first batch's commands.
                deviceSettingsCommands.Clear();

                // Element 0 of the coefficient list is written back unchanged; only elements 1 to
                // 3 take K2 to K4.
                if (opticalDOSensorSettingsToSet.ListOfCoeff.Count == 4)
                {
                    opticalDOSensorSettingsToSet.ListOfCoeff[1] = Utility.Instance.GetFloatValueFromHexString(opticalDOSensorSettingsToSet.K2);
                    opticalDOSensorSettingsToSet.ListOfCoeff[2] = Utility.Instance.GetFloatValueFromHexString(opticalDOSensorSettingsToSet.K3);
                    opticalDOSensorSettingsToSet.ListOfCoeff[3] = Utility.Instance.GetFloatValueFromHexString(opticalDOSensorSettingsToSet.K4);
                    deviceSettingsCommands.Add(GetListOfSetCommandsForSensorSettings(opticalDOSensorSettingsToSet.ListOfCoeff,
                        OpticalDOSensorSettingsVariable.Coeff, connectedSensorInfo.Address));
                }

                // K5 is turned back into the 9-character cap serial, which is sent as ASCII bytes
                // under MembraneSN.
                var dcCapSerialNumberStr = GetDOCapSerialNumberK5Value(opticalDOSensorSettingsToSet.K5);
                deviceSettingsCommands.Add(YSIPUtility.PrepareYSIPCommand(connectedSensorInfo.Address,
                    (int)OpticalDOSensorSettingsVariable.MembraneSN, Utility.Instance.GetBytesFromStringAsPerEndcoding(dcCapSerialNumberStr, Encoding.ASCII)));

                // The second batch uses the ODO measurement array; true is returned once both
                // awaits complete, without looking at what ExecuteSetAsync produced.
                await commonController.ExecuteSetAsync(deviceSettingsCommands, null, exoODOSensorDeviceMeasurement);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        ///<summary>
        ///To calculate KC Value
        ///</summary>
        public string CalculateKCValue(string K1, string K2, string K3, string K4, string K5, string K6, string K7)
        {
            try
            {
                // Each K is decoded into bytes, and all the bytes are chained in the fixed order
                // K1 to K7.
                var combinedHexString = HexStringToByteArray(K1).
                  Concat(HexStringToByteArray(K2)).Concat(HexStringToByteArray(K3))
                 .Concat(HexStringToByteArray(K4)).Concat(HexStringToByteArray(K5))
                  .Concat(HexStringToByteArray(K6)).Concat(HexStringToByteArray(K7));
                // Starts at zero and subtracts every byte, giving the negated byte total as an
                // int.
                int combinedVal = combinedHexString.Aggregate(0, (accumulate, value) => accumulate = accumulate - value);
                // A negative int formats as eight two's-complement hex digits.
                var hexCombinedHexString = combinedVal.ToString("x");
                if (hexCombinedHexString.Length > 1)
                {
                    // Keeping the last two digits leaves the low byte of the negated total; for
                    // bytes 01 and 02 the value is -3, "fffffffd", then "fd", returned as "FD".
                    hexCombinedHexString = hexCombinedHexString.Substring(hexCombinedHexString.Length - 2);
                }
                return hexCombinedHexString.ToUpper();
            }
            catch
            {

                // Odd-length, non-hex or null inputs throw inside HexStringToByteArray and end
                // here as null.
                return null;
            }
        }
        private byte[] HexStringToByteArray(string text)
        {
            // Each pair of characters starting at an even offset is parsed as one base-16 byte, so
            // "0C3F" gives 0x0C and 0x3F; with an odd length, the last Substring runs past the end
            // and throws.
            return Enumerable.Range(0, text.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(text.Substring(x, 2), 16))
                             .ToArray();
        }

        ///<summary>
        ///To get the YSIP command data packet of all device setting set by user
        ///</summary>
        YSIPCommandInfo GetListOfSetCommandsForSensorSettings(List<float> listOfValues, OpticalDOSensorSettingsVariable opticalDOSensorSettingsVariable, byte[] address)
        {
            // Four bytes per float: three values give a 12-byte payload, with the values at
            // offsets 0, 4 and 8 in list order.
            var dataBuild = new byte[(listOfValues.Count) * 4];
            int count = 0;
            foreach (var value in listOfValues)
            {
                // Exactly four bytes from each ToBytesBigEndian result are copied into that
                // value's slot.
                Array.Copy(value.ToBytesBigEndian(), 0, dataBuild, count, 4);
                count = count + 4;
            }
            // The enum value becomes the command id, the same id used when this list was read.
            return YSIPUtility.PrepareYSIPCommand(address, (int)opticalDOSensorSettingsVariable, dataBuild);
        }
    }
}
