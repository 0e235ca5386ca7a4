using System;
using System.Collections.Generic;
using System.Linq;
using VelvoLio.Common;
using VelvoLio.Controller;
using VelvoLio.Models.Domain.Common;
using VelvoLio.Models.ResponseModels;

namespace VelvoLio.Controllers.Functionality
{
    /// <summary>
    /// Sends the calibration requests of one DO measurement to its sensor, and tells which
    /// measurements of a device model have a QC score.
    /// </summary>
    public class CalibController
    {
        private int[] deviceOrMeasurement;
        private byte[] sensorAddress;

        public CalibController()
        {
        }

        /// <summary>
        /// The high byte of deviceMeasurement is the device, the low byte the measurement.
        /// </summary>
        public CalibController(ushort deviceMeasurement, byte[] address)
        {
            deviceOrMeasurement = new int[] { deviceMeasurement >> 8, deviceMeasurement & 0xFF };
            sensorAddress = address;
        }

        /// <summary>
        /// The measurement codes with a QC score for a model string ("1.3.1"), or null when the
        /// model has none. The second argument is not used.
        /// </summary>
        public List<byte> GetCalibrationParameters(string compositeModelInfo, object option = null)
        {
            // The model string gives the hardware type the same way the network list does.
            switch (new AddressDataParamListModel { CompositeModelInfo = compositeModelInfo }.GetHardwareType())
            {
                case HardwareType.PH_ORP:
                    return new List<byte> { 3, 6 };
                case HardwareType.PH:
                    return new List<byte> { 3 };
                case HardwareType.Optical_DO:
                    return new List<byte> { 9, 10, 79 };
                case HardwareType.Conductivity:
                case HardwareType.Wet_Cal_Cond_Temp:
                case HardwareType.High_Accuracy_Cond_Temp:
                case HardwareType.Wiped_Conductivity:
                    return new List<byte> { 18, 24, 19, 80 };
                case HardwareType.Turbidity:
                    return new List<byte> { 21 };
                case HardwareType.Depth_Non_Vented_0_250m:
                case HardwareType.Depth_Non_Vented_0_100m:
                case HardwareType.Depth_Non_Vented_0_10m:
                case HardwareType.Depth_Vented_0_10m:
                    return new List<byte> { 36 };
                case HardwareType.fDOM:
                    return new List<byte> { 46, 55 };
                default:
                    return null;
            }
        }

        public void GetSupportedCalibPoints(EventHandler supportedHandler)
        {
            //code 21 - read calibration points
            CommunicationController.Instance.CreateAndSendRequest<int>(0x15, deviceOrMeasurement, new List<byte>(), supportedHandler, sensorAddress, 0, 500);
        }

        public void GetStandardsRange(EventHandler standardsRangeHandler)
        {
            //code 16 - read the range of each calibration point
            CommunicationController.Instance.CreateAndSendRequest<List<float>>(0x10, deviceOrMeasurement, new List<byte>(), standardsRangeHandler, sensorAddress, 0, 500);
        }

        public void GetTempListData(EventHandler tempListDataHandler)
        {
            //code 18 - read the current value
            CommunicationController.Instance.CreateAndSendRequest<List<float>>(0x12, deviceOrMeasurement, new List<byte>(), tempListDataHandler, sensorAddress, 0, 500);
        }

        public void GetCoefficientsRange(EventHandler coefficientsRangeHandler)
        {
            //code 9 - read the valid range of each coefficient
            CommunicationController.Instance.CreateAndSendRequest<List<float>>(0x09, deviceOrMeasurement, new List<byte>(), coefficientsRangeHandler, sensorAddress, 0, 500);
        }

        public void GetTempCoefficients(EventHandler tempCoefficientsHandler)
        {
            //code 13 - read the coefficients of the applied points
            CommunicationController.Instance.CreateAndSendRequest<List<float>>(0x0D, deviceOrMeasurement, new List<byte>(), tempCoefficientsHandler, sensorAddress, 0, 500);
        }

        public void GetQcScore(EventHandler qcScoreHandler)
        {
            //code 20 - read the QC score
            CommunicationController.Instance.CreateAndSendRequest<int>(0x14, deviceOrMeasurement, new List<byte>(), qcScoreHandler, sensorAddress, 0, 500);
        }

        public void GetDataStability(EventHandler stabilityHandler)
        {
            //code 19 - read the stability status
            CommunicationController.Instance.CreateAndSendRequest<string>(0x13, deviceOrMeasurement, new List<byte>(), stabilityHandler, sensorAddress, 0, 500);
        }

        public void SetNewCalibration()
        {
            //code 3 - start a new calibration
            CommunicationController.Instance.CreateAndSendRequest<List<byte>>(0x03, deviceOrMeasurement, new List<byte>(), null, sensorAddress, 0x30, 500);
        }

        public void SetBucketNumber(int bucketNumber)
        {
            //code 7 - the calibration point the next inputs are for
            CommunicationController.Instance.CreateAndSendRequest<List<byte>>(0x07, deviceOrMeasurement, new List<byte> { (byte)bucketNumber }, null, sensorAddress, 0x30, 500);
        }

        public void SetInputs(List<byte> data)
        {
            //code 2 - the inputs of the point
            CommunicationController.Instance.CreateAndSendRequest<List<byte>>(0x02, deviceOrMeasurement, data, null, sensorAddress, 0x30, 500);
        }

        /// <summary>
        /// Sent as whole seconds since the Unix epoch, 4 bytes big-endian.
        /// </summary>
        public void SetCalibrationTime(DateTime utcTime)
        {
            //code 4 - the calibration time, which completes the calibration
            var seconds = (int)EpochDateUtility.GetElapsedSecondsFromEpoch(utcTime);
            CommunicationController.Instance.CreateAndSendRequest<List<byte>>(0x04, deviceOrMeasurement, seconds.ToBytesBigEndian().ToList(), null, sensorAddress, 0x30, 500);
        }
    }
}
