/*
 * Finds the device whose code list contains 55 in the live-data device list, and sends file,
 * register and read-register requests to that device's address through the communication
 * controller. Each request method passes the same address lookup and a caller-supplied handler.
 * The second element of the code array is chosen from the FdomParam value. The device's address
 * bytes are also reformatted into a display serial number.
 */
using System;
using System.Linq;
using VelvoLio.Common;
using VelvoLio.Controller;
using VelvoLio.Models;
using VelvoLio.Models.ResponseModels;
using VelvoLio.Parser;

namespace VelvoLio.Controllers.Functionality
{
    public class FdomCalibrationController
    {
        #region Private Variables

        /// <summary>
        /// Created on the first read of Instance and returned on every later read.
        /// </summary>
        private static FdomCalibrationController instance;

        #endregion

        #region Public Properties

        public static FdomCalibrationController Instance
        {
            get
            {
                if (instance == null)
                    instance = new FdomCalibrationController();

                return instance;
            }
        }

        #endregion

        #region Public Methods


        /// <summary>
        /// Returns the Address of the first device whose ListCode holds 55, or null when none
        /// matches. Every request method below uses this as its target address.
        /// </summary>
        public byte[] GetfDOMSensorAddress()
        {

            var findSensor =
                       LiveDataController.Instance.DeviceTypeCodeList.Where(data =>
                            data.ListCode.Contains(55))

                          .Select(data => data.Address).FirstOrDefault();



            return findSensor;
        }
        public string GetfDOMSensorSerialNo()
        {
            // The serial number comes from the same Address bytes used as the request target, not
            // from a separate field.
            var serialno = LiveDataController.Instance.DeviceTypeCodeList.Where(data => data.ListCode.Contains(55)).Select(data => data.Address).FirstOrDefault();
            // With no matching device, the result is an empty string rather than a formatted
            // serial.
            if(serialno!=null)
            {
                return GetSerialNumberForDisplay(serialno);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Port is a value type, so FirstOrDefault yields 0 when no device matches.
        /// </summary>
        public int GetfDOMSensorPortNumber()
        {

            var findSensor =
                       LiveDataController.Instance.DeviceTypeCodeList.Where(data =>
                            data.ListCode.Contains(55))

                          .Select(data => data.Port).FirstOrDefault();



            return findSensor;
        }

        /// <summary>
        /// The response is delivered through sensorQCDataCodeHandler, not returned.
        /// </summary>
        public void GetfDOMSensorQC(EventHandler sensorQCDataCodeHandler, FdomParam fDOMParam)
        {
           
            //control flow is kept common so that code can be leveraged. If DOM of FDOM module is selected then 46 is passed to communicationcontroller, else 55 is passed
            if(fDOMParam== FdomParam.FDOM)
            {

                  CommunicationController.Instance.CreateAndSendRequest(CmdCode.ReadFileRecord, new int[] { 0, 46 }, new System.Collections.Generic.List<byte>(), sensorQCDataCodeHandler, GetfDOMSensorAddress(), 0, 500);
            }
            else
            {
                CommunicationController.Instance.CreateAndSendRequest(CmdCode.ReadFileRecord, new int[] { 0, 55 }, new System.Collections.Generic.List<byte>(), sensorQCDataCodeHandler, GetfDOMSensorAddress(), 0, 500);
            }
        }

        /// <summary>
        /// Same request shape as the QC read, but sends SendRegister with 48 where the other
        /// methods pass 0.
        /// </summary>
        public void DoFactoryReset(EventHandler factoryResetHandler,FdomParam fDOMParam)
        {
            if (fDOMParam == FdomParam.FDOM)
            {
                CommunicationController.Instance.CreateAndSendRequest(CmdCode.SendRegister, new int[] { 0, 46 }, new System.Collections.Generic.List<byte>(), factoryResetHandler, GetfDOMSensorAddress(), 48, 500);
            }
            else
            {
                CommunicationController.Instance.CreateAndSendRequest(CmdCode.SendRegister, new int[] { 0, 55 }, new System.Collections.Generic.List<byte>(), factoryResetHandler, GetfDOMSensorAddress(), 48, 500);
            }
        }


        /// <summary>
        /// Reads register values; the result arrives through lastCalibrationDateHandler.
        /// </summary>
        public void GetLastCalibrationDate(EventHandler lastCalibrationDateHandler, FdomParam fDOMParam)
        {

            if (fDOMParam == FdomParam.FDOM)
            {
                CommunicationController.Instance.CreateAndSendRequest(CmdCode.ReadRegisterValues, new int[] { 0, 46 }, new System.Collections.Generic.List<byte>(), lastCalibrationDateHandler, GetfDOMSensorAddress(), 0, 500);
            }
            else
            {
                CommunicationController.Instance.CreateAndSendRequest(CmdCode.ReadRegisterValues, new int[] { 0, 55 }, new System.Collections.Generic.List<byte>(), lastCalibrationDateHandler, GetfDOMSensorAddress(), 0, 500);
            }
        }

        /// <summary>
        /// Turns the address into hex digits without separators and builds a serial from the first
        /// eight digits. Example: bytes 12 34 56 78 give "12345678", then "23A284280".
        /// </summary>
        string GetSerialNumberForDisplay(byte[] addressData)
        {
            try
            {
                string s = BitConverter.ToString(addressData);
                string serialNoAlphabet = s.Replace("-", "");
                string alHexpart, serialNoNum;

                string str1 = serialNoAlphabet[0].ToString();
                    switch (serialNoAlphabet[0])
                    {
                        case 'D':
                        case 'd': str1 = "N"; break;

                        case 'C':
                        case 'c': str1 = "M"; break;

                        case 'B':
                        case 'b': str1 = "L"; break;

                        case 'A':
                        case 'a': str1 = "K"; break;

                        case '9': str1 = "J"; break;

                        case '8': str1 = "H"; break;

                        case '7': str1 = "G"; break;

                        case '6': str1 = "F"; break;

                        case '5': str1 = "E"; break;

                        case '4': str1 = "D"; break;

                        case '3': str1 = "C"; break;

                        case '2': str1 = "B"; break;

                        case '1': str1 = "A"; break;

                    }

                alHexpart = str1;
                // The second and third hex digits are copied unchanged and lead the result.
                serialNoNum = serialNoAlphabet[1].ToString() + serialNoAlphabet[2].ToString();
                System.ComponentModel.Int32Converter cvt = new System.ComponentModel.Int32Converter();
                // Digits four to eight are parsed as one hex number. In the example, "0X45678"
                // gives 284280.
                int value = (int)cvt.ConvertFromString("0X"
                                          + serialNoAlphabet[3].ToString()
                                          + serialNoAlphabet[4].ToString()
                                          + serialNoAlphabet[5].ToString()
                                          + serialNoAlphabet[6].ToString()
                                          + serialNoAlphabet[7].ToString());

                // The output order is the two digits, then the letter, then the decimal value.
                return serialNoNum + alHexpart+ value;


            }
            catch
            {
                // Fewer than four address bytes leaves too few digits, and the resulting exception
                // ends here as an empty string.
                return string.Empty;
            }

            
        }
        #endregion
    }
}
