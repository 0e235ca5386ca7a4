/*
 * Wraps turbidity calibration traffic so that each public method sends one request through
 * CommunicationController.Instance, pairing a variable id and a device/measurement pair with one
 * of four cached addresses. Read methods pass the caller's handler along, so results arrive later
 * through that handler, not as return values. Set methods pass a null handler and the Set mode
 * byte. All four addresses are static and filled once by the static constructor, so
 * LiveDataController's device list must already hold the sensors before this class is first
 * touched. An address left null then stays null for the life of the process and is still passed to
 * every request that uses it.
 */
using VelvoLio.Controller;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using static VelvoLio.Common.ApplicationConstants;

namespace VelvoLio.Controllers
{
    /// <summary>
    /// Singleton for turbidity calibration requests. Turbidity reads use device/measurement {0, 21}
    /// and temperature reads use {0, 14}.
    /// </summary>
    public class TurbidityCalibrationController
    {
        /// <summary>
        /// Created lazily on the first read of Instance. It holds no per-instance state, because
        /// everything it uses is static.
        /// </summary>
        private static TurbidityCalibrationController instance;
        /// <summary>
        /// Target of every {0, 21} request in this class, including calibration sets and both
        /// averaging-mode requests.
        /// </summary>
        static byte[] turbiditySensorAddress;
        /// <summary>
        /// Used only by StartWiper.
        /// </summary>
        static byte[] wiperSensorAddress;
        /// <summary>
        /// Used only by GetSondeFirmwareVersion.
        /// </summary>
        static byte[] sondeAddress;
        /// <summary>
        /// Used only by GetTemperatureData, so temperature can come from a different device than
        /// turbidity.
        /// </summary>
        static byte[] temperatureSensorAddress;
        /// <summary>
        /// Addresses are resolved once, on first use of the class, from LiveDataController's
        /// current device list. Devices added later are not picked up.
        /// </summary>
        static TurbidityCalibrationController()
        {
            // Each lookup scans the device list independently. When one device lists several
            // codes, the same address can land in more than one field.
            turbiditySensorAddress = GetTurbiditySensorAddress();
            temperatureSensorAddress= GetTemperatureSensorAddress();
            wiperSensorAddress = GetWiperAddress();
            sondeAddress = GetSondeAddress();
        }
        public static TurbidityCalibrationController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TurbidityCalibrationController();
                }
                return instance;
            }
        }

        /// <summary>
        /// Stability is requested as a string, and the turbidity sensor decides what text comes
        /// back through stabilityHandler.
        /// </summary>
        public void GetStabilityStatus(EventHandler stabilityHandler)
        {
            CommunicationController.Instance.CreateAndSendRequest<string>((int)TurbidityFunctionalVariable.SensorStablity,
                new int[] { 0, 21 }, new List<byte>(), stabilityHandler, turbiditySensorAddress);
        }

        public void GetFnuData(EventHandler fnuDataHandler)
        {
            // Requests every measurement from the turbidity sensor address; the handler receives
            // them as a float list.
            CommunicationController.Instance.CreateAndSendRequest<List<float>>((int)LiveDataDisplayVariable.AllMeasurement,
                new int[] { 0, 21 }, new List<byte>(), fnuDataHandler, turbiditySensorAddress);
        }

        /// <summary>
        /// Uses the same AllMeasurement variable as GetFnuData. Only the device pair and the target
        /// address differ.
        /// </summary>
        public void GetTemperatureData(EventHandler temperatureDataHandler)
        {
            CommunicationController.Instance.CreateAndSendRequest<List<float>>((int)LiveDataDisplayVariable.AllMeasurement,
                new int[] { 0, 14 }, new List<byte>(), temperatureDataHandler, temperatureSensorAddress);
        }

        /// <summary>
        /// The range comes back as a float list through the handler, just like the coefficient
        /// reads below.
        /// </summary>
        public void GetSensorRange(EventHandler sensorRangeHandler)
        {
            CommunicationController.Instance.CreateAndSendRequest<List<float>>((int)TurbidityFunctionalVariable.SensorRange,
               new int[] { 0, 21 }, new List<byte>(), sensorRangeHandler, turbiditySensorAddress);
        }

        /// <summary>
        /// Reads the stored coefficients. GetTemperaryCoefficeintsData sends the same request shape
        /// with TemperaryCalibrationCoefficents as the variable.
        /// </summary>
        public void GetCoefficeintsData(EventHandler coeffiecientsHandler)
        {
            CommunicationController.Instance.CreateAndSendRequest<List<float>>((int)TurbidityFunctionalVariable.CalibrationCoefficients,
                new int[] { 0, 21 }, new List<byte>(), coeffiecientsHandler, turbiditySensorAddress);
        }

        public void GetTemperaryCoefficeintsData(EventHandler coeffiecientsHandler)
        {
            CommunicationController.Instance.CreateAndSendRequest<List<float>>((int)TurbidityFunctionalVariable.TemperaryCalibrationCoefficents,
                new int[] { 0, 21 }, new List<byte>(), coeffiecientsHandler, turbiditySensorAddress);
        }

        /// <summary>
        /// The response is decoded as a DateTime. SetCalibrationTime writes raw bytes to this same
        /// LastCalibTime variable.
        /// </summary>
        public void LastCalibTime(EventHandler lastCalibTimeHandler)
        {
            CommunicationController.Instance.CreateAndSendRequest<DateTime>((int)TurbidityFunctionalVariable.LastCalibTime,
                new int[] { 0, 21 }, new List<byte>(), lastCalibTimeHandler, turbiditySensorAddress);
        }
        /// <summary>
        /// Matches on MeasurementDevice.Turbidity. A device is selected only if its ListCode
        /// contains that value.
        /// </summary>
        private static byte[] GetTurbiditySensorAddress()
        {
            // Takes the first device whose code list contains the turbidity code, or null if there
            // is none.
            return LiveDataController.Instance.DeviceTypeCodeList.Where(data => data.ListCode.Contains((int)MeasurementDevice.Turbidity)).Select(data => data.Address).FirstOrDefault();
        }

        /// <summary>
        /// Same first-match lookup, keyed on MeasurementDevice.Wiper.
        /// </summary>
        private static byte[] GetWiperAddress()
        {
            return LiveDataController.Instance.DeviceTypeCodeList.Where(data => data.ListCode.Contains((int)MeasurementDevice.Wiper)).Select(data => data.Address).FirstOrDefault();
        }
        /// <summary>
        /// Same first-match lookup, keyed on code 41 rather than a MeasurementDevice value.
        /// </summary>
        private static byte[] GetSondeAddress()
        {
            // The sonde is the device that lists code 41.
            return LiveDataController.Instance.DeviceTypeCodeList.Where(data => data.ListCode.Contains(41)).Select(data => data.Address).FirstOrDefault();
        }
        /// <summary>
        /// Same first-match lookup, keyed on MeasurementDevice.Temperature.
        /// </summary>
        private static byte[] GetTemperatureSensorAddress()
        {
            return LiveDataController.Instance.DeviceTypeCodeList.Where(data => data.ListCode.Contains((int)MeasurementDevice.Temperature)).Select(data => data.Address).FirstOrDefault();
        }
        /// <summary>
        /// The caller supplies the bytes already encoded, and they are sent unchanged as the
        /// payload.
        /// </summary>
        public void SetCalibrationTime(byte[] data)
        {
            // Throws on null data because of ToList.
            CommunicationController.Instance.CreateAndSendRequest<List<byte>>((int)TurbidityFunctionalVariable.LastCalibTime,
                new int[] { 0, 21 }, data.ToList(), null, turbiditySensorAddress, (byte)RequestResponseMode.Set);
        }

        /// <summary>
        /// The count of calibration points is returned through the handler as an int.
        /// </summary>
        public void GetSupportedCalibrationPoints(EventHandler suppoertedHandler)
        {
            CommunicationController.Instance.CreateAndSendRequest<int>((int)TurbidityFunctionalVariable.NumberOfCalibPoints,
                new int[] { 0, 21 }, new List<byte>(), suppoertedHandler, turbiditySensorAddress);
        }

        /// <summary>
        /// The QC score is read as an int from the turbidity sensor.
        /// </summary>
        public void GetQcScore(EventHandler suppoertedHandler)
        {
            CommunicationController.Instance.CreateAndSendRequest<int>((int)TurbidityFunctionalVariable.QcScore,
                new int[] { 0, 21 }, new List<byte>(), suppoertedHandler, turbiditySensorAddress);
        }
        /// <summary>
        /// Reads PermPrevCalibRes as an int, despite the method name.
        /// </summary>
        public void GetCoEfficientsValidaity(EventHandler suppoertedHandler)
        {
            CommunicationController.Instance.CreateAndSendRequest<int>((int)TurbidityFunctionalVariable.PermPrevCalibRes,
                new int[] { 0, 21 }, new List<byte>(), suppoertedHandler, turbiditySensorAddress);
        }
        
        /// <summary>
        /// Sends the TempListLength read. The caller's handler is the only thing that separates
        /// this from GetTemperaryListDataPre.
        /// </summary>
        public void GetTemperaryListData(EventHandler temperaryListDataHandler)
        {
            CommunicationController.Instance.CreateAndSendRequest<int>((int)TurbidityFunctionalVariable.TempListLength,
                new int[] { 0, 21 }, new List<byte>(), temperaryListDataHandler, turbiditySensorAddress);
        }

        /// <summary>
        /// Sends exactly the same TempListLength request as GetTemperaryListData.
        /// </summary>
        public void GetTemperaryListDataPre(EventHandler temperaryListDataHandler)
        {
            CommunicationController.Instance.CreateAndSendRequest<int>((int)TurbidityFunctionalVariable.TempListLength,
                new int[] { 0, 21 }, new List<byte>(), temperaryListDataHandler, turbiditySensorAddress);
        }
        public void GetSondeFirmwareVersion(EventHandler temperaryListDataHandler)
        {
            // Firmware versions are read with the None/None device pair. Only the target address
            // differs between the sonde and sensor reads.
            CommunicationController.Instance.CreateAndSendRequest<string>((int)SondeFunctionalVariable.FirmwareVersion,
                new int[] { (int)MeasurementDevice.None, (int)MeasurementCategory.None }, new List<byte>(),
                temperaryListDataHandler, sondeAddress);
        }

        /// <summary>
        /// Same request as GetSondeFirmwareVersion, but sent to the turbidity sensor address
        /// instead of the sonde.
        /// </summary>
        public void GetSensorFirmwareVersion(EventHandler temperaryListDataHandler)
        {
            CommunicationController.Instance.CreateAndSendRequest<string>((int)SondeFunctionalVariable.FirmwareVersion,
                new int[] { (int)MeasurementDevice.None, (int)MeasurementCategory.None }, new List<byte>(),
                temperaryListDataHandler, turbiditySensorAddress);
        }
        /// <summary>
        /// Set requests pass a null handler, so the caller receives no response from them.
        /// </summary>
        public void SetNewCalibration()
        {
            // The command carries an empty payload, so only the variable id and the Set mode reach
            // the sensor.
            CommunicationController.Instance.CreateAndSendRequest<List<byte>>((int)TurbidityFunctionalVariable.SetNewCalibration,
               new int[] { 0, 21 }, new List<byte>(), null, turbiditySensorAddress, (byte)RequestResponseMode.Set);
        }

        /// <summary>
        /// The caller's list is the payload as given. Building the bucket bytes is left to the
        /// caller.
        /// </summary>
        public void SetCalibrationBucket(List<byte> data)
        {
            CommunicationController.Instance.CreateAndSendRequest<List<byte>>((int)TurbidityFunctionalVariable.CalibrationBucket,
                new int[] { 0, 21 }, data, null, turbiditySensorAddress, (byte)RequestResponseMode.Set);
        }

        /// <summary>
        /// Same shape as SetCalibrationBucket, but written to CalibrationInput.
        /// </summary>
        public void SetCalibrationInput(List<byte> data)
        {
            CommunicationController.Instance.CreateAndSendRequest<List<byte>>((int)TurbidityFunctionalVariable.CalibrationInput,
                new int[] { 0, 21 }, data, null, turbiditySensorAddress, (byte)RequestResponseMode.Set);
        }

        public void DisableAveragingMode()
        {
            // Disabling sends an empty payload with the None/None device pair. Enabling sends a
            // single 0 byte with {0, 21}.
            CommunicationController.Instance.CreateAndSendRequest<List<byte>>((int)TurbidityFunctionalVariable.AveragingMode,
                new int[] { (int)MeasurementDevice.None, (int)MeasurementCategory.None }, new List<byte>(), null, turbiditySensorAddress, (byte)RequestResponseMode.Set);
        }

        /// <summary>
        /// Pairs with DisableAveragingMode. Both write AveragingMode on the turbidity sensor
        /// address.
        /// </summary>
        public void EnableAveragingMode()
        {
            CommunicationController.Instance.CreateAndSendRequest<List<byte>>((int)TurbidityFunctionalVariable.AveragingMode,
                new int[] { 0, 21 }, new List<byte>() { 0 }, null, turbiditySensorAddress, (byte)RequestResponseMode.Set);
        }


        public void StartWiper()
        {
            // Sends a burst-wipe set to the wiper address with device/measurement {0, 1}.
            CommunicationController.Instance.CreateAndSendRequest<byte>((int)WiperVariable.SetBurstWiper,
                new int[] { 0, 1 }, new List<byte>(), null, wiperSensorAddress, (byte)RequestResponseMode.Set);
        }
    }
}
