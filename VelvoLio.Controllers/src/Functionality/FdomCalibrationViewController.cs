using VelvoLio.Common;
using VelvoLio.Controller;
using VelvoLio.Models;
using VelvoLio.Models.ResponseModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VelvoLio.Controllers.Functionality
{
    /// <summary>
    /// Sends calibration requests to one sensor and reads its data back. The sensor and
    /// temperature-probe addresses are resolved once, when the object is built.
    /// </summary>
    public class FdomCalibrationViewController
    {
        private int[] deviceOrMeasurement;
        private byte[] fdomSensorAddress;
        private byte[] temperatureSensorAddress;

        /// <summary>
        /// Only Fnu and Fdom set the measurement pair. Every request below that uses
        /// deviceOrMeasurement sends the pair chosen here.
        /// </summary>
        public FdomCalibrationViewController(FdomParam fdomType)
        {
            if (fdomType == FdomParam.Fnu)
                deviceOrMeasurement = new int[] { 0, 46 };
            else if(fdomType == FdomParam.Fdom)
                deviceOrMeasurement = new int[] { 0, 55 };
            // Both lookups take the first matching entry in the live device list, or null if none
            // matches. A sensor connected after construction is not picked up unless a new
            // instance is created.
            this.fdomSensorAddress = GetFdomSensorAddress();
            this.temperatureSensorAddress = GetTemperatureSensorAddress();
        }
        /// <summary>
        /// Getting Address of the temperature sensor
        /// </summary>
        /// <returns>Hexadecimal Address</returns>
        private byte[] GetTemperatureSensorAddress()
        {
            // Finds the temperature probe by list code 14, the same code used as the measurement
            // pair in GetTemperatureData.
            return (from data in LiveDataController.Instance.DeviceTypeCodeList where data.ListCode.Contains(14) select data.Address).FirstOrDefault();
        }

        /// <summary>
        /// Getting Supported Calibration points from the device
        /// </summary>
        public void GetSupportedCalibrationPoints(EventHandler suppoertedHandler)
        {
            //To Read calibration Points 
            //code 21 - read calibration points
            CommunicationController.Instance.CreateAndSendRequest<int>(0x15, deviceOrMeasurement, new List<byte>(), suppoertedHandler, fdomSensorAddress, 0, 500);
        }

        /// <summary>
        /// Getting Coefficients validay from the device
        /// </summary>
        public void GetCoEfficientsValidaity(EventHandler suppoertedHandler)
        {
            //To get Coefficients validity
            CommunicationController.Instance.CreateAndSendRequest<int>(0x9, deviceOrMeasurement, new List<byte>(), suppoertedHandler, fdomSensorAddress, 0, 500);
        }

        /// <summary>
        /// Gets the Fdom Sensor Port number
        /// </summary>
        /// <returns>Fdom Port no.</returns>
        public int GetFdomSensorPortNumber()
        {
            // Port lookup always matches list code 55, whichever parameter type the constructor
            // was given.
            return (from data in LiveDataController.Instance.DeviceTypeCodeList where data.ListCode.Contains(55) select data.Port).FirstOrDefault();
        }

        /// <summary>
        /// Getting Quality check score from device
        /// </summary>
        public void GetQcScore(EventHandler suppoertedHandler)
        {
            //To get Quality score
            CommunicationController.Instance.CreateAndSendRequest<int>(0x14, deviceOrMeasurement, new List<byte>(), suppoertedHandler, fdomSensorAddress, 0, 500);
        }

        ///<summary>
        /// Gets the last calibration time
        /// </summary>
        /// <param name="lastCalibTimeHandler"></param> 
        public void LastCalibTime(EventHandler lastCalibTimeHandler)
        {
            // Uses the same command code 0x04 as SetCalibrationTime. This read passes flag 0, and
            // the write passes 0x30 with the time bytes.
            CommunicationController.Instance.CreateAndSendRequest<DateTime>(0x04, deviceOrMeasurement, new List<byte>(), lastCalibTimeHandler, fdomSensorAddress, 0, 500);
        }

        /// <summary>
        /// Sets device time as calibration time
        /// </summary>
        public void SetCalibrationTime(byte[] data)
        {
            //To Set device time as calibration time
            CommunicationController.Instance.CreateAndSendRequest<List<byte>>(0x04, deviceOrMeasurement, data.ToList(), null, fdomSensorAddress, 0x30, 500);
        }

        /// <summary>
        /// Enables fdom averaging mode
        /// </summary>
        public void EnableAveragingMode()
        {
            //To Enable Fdom Averaging Mode
            CommunicationController.Instance.CreateAndSendRequest<List<byte>>(0x2A, new int[2] { 0, 0 }, new List<byte>() { 0x00 }, null, fdomSensorAddress, 48, 500);
        }

        /// <summary>
        /// Sets the new fdom calibration data
        /// </summary>
        public void SetNewCalibration()
        {
            //To Set New Calibration Data
            CommunicationController.Instance.CreateAndSendRequest<List<byte>>(0x03, deviceOrMeasurement, new List<byte>(), null, fdomSensorAddress, 0x30, 500);
        }

        /// <summary>
        ///Disables fdom averaging mode
        /// </summary>
        public void DisableAveragingMode()
        {
            //To Disable Fdom Averaging Mode
            CommunicationController.Instance.CreateAndSendRequest<List<byte>>(0x2A, new int[2] { 0, 0 }, new List<byte>() { 0x01 }, null, fdomSensorAddress, 0x30, 500);
        }

        /// <summary>
        ///Gets the temperary coefficients
        /// </summary>
        /// <param name="coeffiecientsHandler"></param>
        public void GetTemperaryCoefficeintsData(EventHandler coeffiecientsHandler)
        {
            //To Read temperary Coefficients
            CommunicationController.Instance.CreateAndSendRequest<List<float>>(0x0D, deviceOrMeasurement, new List<byte>(), coeffiecientsHandler, fdomSensorAddress, 0, 500);
        }

        /// <summary>
        /// Sets the user defined calibration bucket
        /// </summary>
        /// <param name="data"></param>
        public void SetCalibrationBucket(List<byte> data)
        {
            //To Set user defined Calibration Bucket
            CommunicationController.Instance.CreateAndSendRequest<List<byte>>(0x07, deviceOrMeasurement, data, null, fdomSensorAddress, 0x30, 500);
        }

        /// <summary>
        /// sets the Calibration input
        /// </summary>
        /// <param name="data"></param>
        public void SetCalibrationInput(List<byte> data)
        {
            //To Set Calibration input  
            CommunicationController.Instance.CreateAndSendRequest<List<byte>>(0x02, deviceOrMeasurement, data, null, fdomSensorAddress, 0x30, 500);
        }

        /// <summary>
        /// Getting connected Fdom Sensor Serial No
        /// </summary>
        /// <returns>Serial No</returns>
        public string GetFdomSensorSerialNo()
        {
            // Looks the address up again from the live list instead of using the field, so the
            // serial reflects the sensor connected now.
            var fdomSensorAddress = (from data in LiveDataController.Instance.DeviceTypeCodeList where data.ListCode.Contains(55) select data.Address).FirstOrDefault();

            // With no matching sensor this returns an empty string, which is the same result as a
            // formatting failure.
            if (fdomSensorAddress != null)
                return GetSerialNumberForDisplay(fdomSensorAddress);

            return string.Empty;
        }

        /// <summary>
        /// Getting sensor range
        /// </summary>
        public void GetSensorRange(EventHandler temperatureDataHandler)
        {
            //To get sensor range
            CommunicationController.Instance.CreateAndSendRequest<List<float>>(0x10, deviceOrMeasurement, new List<byte>(), temperatureDataHandler, fdomSensorAddress, 0, 500);
        }

        /// <summary>
        /// Getting Coefficients Data
        /// </summary>
        /// <param name="coeffiecientsHandler"></param>
        public void GetCoefficeintsData(EventHandler coeffiecientsHandler)
        {
            //To Read Coefficients
            CommunicationController.Instance.CreateAndSendRequest<List<float>>(0x05, deviceOrMeasurement, new List<byte>(), coeffiecientsHandler, fdomSensorAddress, 0, 500);
        }

        /// <summary>
        /// Getting sensor stability status
        /// </summary>
        /// <param name="stabilityHandler"></param>
        public void GetStabilityStatus(EventHandler stabilityHandler)
        {
            //Code 19 - Reading sensor Stability Status
            CommunicationController.Instance.CreateAndSendRequest<string>(0x13, deviceOrMeasurement, new List<byte>(), stabilityHandler, fdomSensorAddress, 0, 500);
        }

        /// <summary>
        /// Getting current measurement data
        /// </summary>
        /// <param name="fnuDataHandler"></param>
        public void GetFnuData(EventHandler fnuDataHandler)
        {
            //To get measurement
            CommunicationController.Instance.CreateAndSendRequest<List<float>>(0x00, deviceOrMeasurement, new List<byte>(), fnuDataHandler, fdomSensorAddress, 0, 500);
        }

        /// <summary>
        /// Addressed to the temperature probe with its own measurement pair, not the one chosen in
        /// the constructor.
        /// </summary>
        public void GetTemperatureData(EventHandler temperatureDataHandler)
        {
            //To get Temperature Reading
            CommunicationController.Instance.CreateAndSendRequest<List<float>>(0x00, new int[2] { 0,14},new List<byte>(), temperatureDataHandler, temperatureSensorAddress, 0, 500);
        }

        /// <summary>
        /// Getting temperary reading from device
        /// </summary>
        /// <param name="temperaryListDataHandler"></param>
        public void GetTemperaryListData(EventHandler temperaryListDataHandler)
        {
            //To get Temperary Reading
            CommunicationController.Instance.CreateAndSendRequest<int>(0x12, deviceOrMeasurement, new List<byte>(), temperaryListDataHandler, fdomSensorAddress, 0, 500);
        }

        /// <summary>
        /// To get Fdom sensor address
        /// </summary>
        /// <returns>Hex-decimal address</returns>
        private byte[] GetFdomSensorAddress()
        {
            return (from data in LiveDataController.Instance.DeviceTypeCodeList where data.ListCode.Contains(55) select data.Address).FirstOrDefault();
        }

        /// <summary>
        /// Gets the serial number for display message
        /// </summary>
        /// <param name="addressData"></param>
        /// <returns>Placed serial number</returns>
        private string GetSerialNumberForDisplay(byte[] addressData)
        {
            // Any failure here, including an address shorter than four bytes (which runs off the
            // end of the hex string), yields an empty serial number rather than an exception.
            try
            {
                // BitConverter gives upper-case hex pairs joined by dashes, so with the dashes
                // removed each byte is exactly two characters and the indexes below are fixed
                // positions.
                string address = BitConverter.ToString(addressData).Replace("-", "");
                string placeName;
                // The first hex digit becomes a letter. Digits 1 to 9 and A to D map through this
                // table, and any other digit (0, E, F) is kept as it is.
                switch (address[0])
                {
                    case '1': placeName = "A"; break;
                    case '2': placeName = "B"; break;
                    case '3': placeName = "C"; break;
                    case '4': placeName = "D"; break;
                    case '5': placeName = "E"; break;
                    case '6': placeName = "F"; break;
                    case '7': placeName = "G"; break;
                    case '8': placeName = "H"; break;
                    case '9': placeName = "J"; break;
                    case 'A': case 'a': placeName = "K"; break;
                    case 'B': case 'b': placeName = "L"; break;
                    case 'C': case 'c': placeName = "M"; break;
                    case 'D': case 'd': placeName = "N"; break;
                    default: placeName = address[0].ToString(); break;
                }
                // The second and third hex digits are kept as two literal characters, not
                // converted to a number.
                string plateNo = address[1] + address[2].ToString();
                // Hex digits four to eight are read as one hex number, using the "0X" prefix that
                // Int32Converter accepts. Anything after the eighth digit is ignored.
                int number = (int)new Int32Converter().ConvertFromString(string.Concat(new[] { "0X", address[3].ToString(), address[4].ToString(), address[5].ToString(), address[6].ToString(), address[7].ToString() }));
                // Worked example: bytes 1A 2B 00 10 give "1A2B0010". That makes place "A", plate
                // "A2" and number 0xB0010 = 720912, so the result is "A2A720912".
                return plateNo + placeName + number;
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
