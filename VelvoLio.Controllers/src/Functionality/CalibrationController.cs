/*
 * Reads sensor serial numbers and port numbers from the device list held by LiveDataController,
 * and sends QC, last-calibration-date and factory-reset requests through CommunicationController.
 * A device is chosen as the first entry whose ListCode contains a given code. Its address bytes
 * are turned into a display serial by GetSerialNumberForDisplay. The request methods return
 * nothing themselves; each hands the caller's EventHandler and the target address to
 * CreateAndSendRequest. All callers go through one shared instance.
 */
using Solviro.Helpers;
using VelvoLio.Controller;
using VelvoLio.Models.ResponseModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VelvoLio.Controllers.Functionality
{
    public class CalibrationController
    {
        private static CalibrationController instance;
        /// <summary>
        /// The object is created on the first read and reused afterwards, so every caller shares
        /// it.
        /// </summary>
        public static CalibrationController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CalibrationController();
                }
                return instance;
            }
        }

        public string GetTurbiditySensorSerialNo()
        {
            // FirstOrDefault gives null when no device has code 21, which leads to the empty
            // string below. If several devices match, only the first in list order is used.
            var addressData = LiveDataController.Instance.DeviceTypeCodeList.Where(data => data.ListCode.Contains(21)).Select(data => data.Address).FirstOrDefault();
            if (addressData != null)
            {
                return GetSerialNumberForDisplay(addressData);
            }
            else
            {
                return string.Empty;
            }
        }

        public string GetSondeSensorSerialNo()
        {
            // The sonde is the device whose ListCode contains 41. With none, the result is empty.
            for (int i = 0; i < LiveDataController.Instance.DeviceTypeCodeList.Count; i++)
            {
                var device = LiveDataController.Instance.DeviceTypeCodeList[i];
                if (device.ListCode.Contains(41))
                {
                    // The method returns on the first match, so later devices with 41 are not
                    // looked at.
                    return GetSerialNumberForDisplay(device.Address);
                }
            }
            return string.Empty;
        }

        public int GetTurbiditySensorPortNumber()
        {
            // Port is an int here, so with no matching device FirstOrDefault returns 0 instead of
            // failing.
            return LiveDataController.Instance.DeviceTypeCodeList.Where(data => data.ListCode.Contains(21)).Select(data => data.Port).FirstOrDefault();
        }


        /// <summary>
        /// All three request methods send the same two-value array with an empty payload. They
        /// differ only in communication type and, for the reset, one extra trailing argument.
        /// </summary>
        public void GetTurbiditySensorQC(EventHandler sensorQCDataCodeHandler, byte[] address)
        {
            CommunicationController.Instance.CreateAndSendRequest<byte>(Types.CommunicationType.SENSORQC, new int[] { 0x00, 0x15 }, new List<byte>(), sensorQCDataCodeHandler, address);
        }
        public void GetLastCalibrationDate(EventHandler lastCalibrationDateHandler, byte[] address)
        {
            CommunicationController.Instance.CreateAndSendRequest<byte>(Types.CommunicationType.LASTCALIBRATIONDATE, new int[] { 0x00, 0x15 }, new List<byte>(), lastCalibrationDateHandler, address);
        }

        public void DoFactoryReset(EventHandler factoryResetHandler, byte[] address)
        {
            // Only this request passes the extra 0x30 argument to CreateAndSendRequest.
            CommunicationController.Instance.CreateAndSendRequest<byte>(Types.CommunicationType.FACTORYRESET, new int[] { 0x00, 0x15 }, new List<byte>(), factoryResetHandler, address, 0x30);
        }

        private string GetSerialNumberForDisplay(byte[] addressData)
        {
            try
            {
                // The address becomes hex text without dashes; for example, bytes 3A B0 00 1F give
                // "3AB0001F". Only the first eight characters are used.
                string serialNumber = BitConverter.ToString(addressData).Replace("-", "");
                string chip1;
                // Hex digits 1 to D become the letters A to N, skipping I. Any other first
                // character, such as 0, E or F, is kept as it is.
                switch (serialNumber[0])
                {
                    case 'D':
                    case 'd':
                        chip1 = "N";
                        break;
                    case 'C':
                    case 'c':
                        chip1 = "M";
                        break;
                    case 'B':
                    case 'b':
                        chip1 = "L";
                        break;
                    case 'A':
                    case 'a':
                        chip1 = "K";
                        break;
                    case '9':
                        chip1 = "J";
                        break;
                    case '8':
                        chip1 = "H";
                        break;
                    case '7':
                        chip1 = "G";
                        break;
                    case '6':
                        chip1 = "F";
                        break;
                    case '5':
                        chip1 = "E";
                        break;
                    case '4':
                        chip1 = "D";
                        break;
                    case '3':
                        chip1 = "C";
                        break;
                    case '2':
                        chip1 = "B";
                        break;
                    case '1':
                        chip1 = "A";
                        break;
                    default:
                        chip1 = serialNumber[0].ToString();
                        break;
                }
                string chip2 = chip1;
                // The result is characters 1–2, then the letter, then characters 3–7 read as one
                // hex number and written in decimal. For example, "3AB0001F" gives "AB" + "C" +
                // 31, which is "ABC31".
                string chip3 = serialNumber[1].ToString() + serialNumber[2];
                Int32Converter converter = new Int32Converter();
                int number = (int)converter.ConvertFromString("0X" + serialNumber[3] + serialNumber[4] + serialNumber[5] + serialNumber[6] + serialNumber[7]);
                string result = chip3 + chip2 + number;

                return result;
            }
            catch
            {
                // A null address, or one shorter than four bytes, throws above and ends here with
                // an empty string.
                return string.Empty;
            }
        }
    }
}
