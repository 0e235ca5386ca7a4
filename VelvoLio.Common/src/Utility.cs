/*
 * Holds shared device-session state and the helpers that decode device message bytes and format
 * sensor values for display. Messages are treated as a 17-byte header whose bytes 15–16 carry a
 * big-endian payload length, followed by the payload from index 17; the list decoders,
 * single-value readers and route-table parser all start reading there. One lazily created
 * instance, reached through Instance, carries the mutable state (sequence counter, device info
 * list with its derived device type, live-data interval, paging position), so every caller sees
 * and changes the same values. Display formatting runs from GetConvertedParameterValue through a
 * per-parameter range check, optional unit conversion and decimal rounding, while the QC helpers
 * merge quality levels and pick their colours.
 */
using VelvoLio.Models.DatabaseModels;
using VelvoLio.Models.Domain.Enums;
using VelvoLio.Models.ResponseModels;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Globalization;
using System.ComponentModel;

namespace VelvoLio.Common
{
    public class Utility
    {
        #region Members & Contructors

        /// <summary>
        /// Backing counter for NextSequence; it is shared by every caller of the singleton and only
        /// grows, with the byte cast in NextSequence producing the cycle.
        /// </summary>
        private int sequence;
        /// <summary>
        /// Assigned by the Instance getter on its first read and returned from then on.
        /// </summary>
        static Utility instance;

        private List<ParameterListModelDataView> reorderData = null;

        /// <summary>
        /// Paging position for parameter listing; the ReorderData setter puts it back to 0 when
        /// given null.
        /// </summary>
        public int currentPageIndex;

        public List<byte> FileBytes;

        /// <summary>
        /// Backing list for ListAllDevInfo; assign through the property so CurrentDeviceType is
        /// recomputed.
        /// </summary>
        private List<AllDeviceInfoModel> listAllDevInfo = new List<AllDeviceInfoModel>();
        public string DeviceSerial { get; set; } = string.Empty;
        /// <summary>
        /// Kept in hh:mm:ss form; SetLiveDataInterval splits it on ':' and needs exactly three
        /// parts to apply new values.
        /// </summary>
        public string IntervalLiveData { get; set; } = "00:00:01";

        /// <summary>
        /// Maps numeric parameter codes to a default unit label; indexing it with a code that has
        /// no entry throws KeyNotFoundException, so look-ups for arbitrary codes need ContainsKey
        /// or TryGetValue.
        /// </summary>
        public Dictionary<int, string> ParameterDefaultUnits = new Dictionary<int, string>()
        {
            {3, "pH" }, {4,"mV" }, {6,"mV" },{9,"% Sat" },{10,"mg/L"},{14,"°C"},{16,"mmhg"},{18,"μs/cm"},{19,"psu"},
            {21,"FNU"},{22, "mg/L"},{23,"RAW"},{24,"μs/cm"},{26, "μg/L"},{31, "RFU"},{32, "RFU"},{33,"RFU"},{41,"Volts"},
            {42,"Volts"},{46,"RFU"},{48,"Raw"},{49, "Raw"},{55,"QSU"},{58,"μg/L"},{59,"μg/L"},{65,"% EU"},{67,"mV"},{68,"mg/L"},
            {73,"mV"},{74,"mg/L"},{76,"mV"},{77,"mg/L"},{78,"mg/L"},{79,"% Local"},{80,"μs/cm"},{85,"mg/L"},{89,"m"},{92,"°C"},{93,"ohms-cm"}, {123, "ppb"},
            {126, "µmol⋅s⁻¹⋅m⁻²"}, {128, "µmol⋅s⁻¹⋅m⁻²"}, {131, "cells/mL"}
        };

        /// <summary>
        /// Holds -1 until a score is assigned.
        /// </summary>
        public int QCScore { get; set; } = -1;

        #endregion

        #region Properties

        /// <summary>
        /// Set by UpdateCurrentDeviceInfo but also writable directly; it keeps its previous value
        /// when the device info matches none of the rules there.
        /// </summary>
        public DeviceType CurrentDeviceType { get; set; }

        public List<AllDeviceInfoModel> ListAllDevInfo { get
            {
                return listAllDevInfo;
            }
            set
            {
                listAllDevInfo = value;
                // Runs on each assignment only; changing items inside the existing list does not
                // update CurrentDeviceType, so reassign the list or call UpdateCurrentDeviceInfo
                // after editing it.
                UpdateCurrentDeviceInfo();
            }
        }

        public List<RouteTableEntryModel> RouteTableEntries { get; set; }

        public static Utility Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Utility();
                }
                return instance;
            }
        }

        public List<ParameterListModelDataView> ReorderData
        {
            get { return reorderData; }
            set
            {
                reorderData = value;
                if (value == null)
                {
                    currentPageIndex = 0; // reset the currently paged position, only for parameter listing/re-ordering
                }
            }
        }

        /// <summary>
        /// Parses one route-table entry from a message; the array must hold at least 31 bytes
        /// (indices up to 30). Address and ParentAddress are read big-endian and Port and Hops are
        /// single bytes, while EntryConfig and ControlStatus go through BitConverter.ToInt16, which
        /// follows the machine's byte order rather than big-endian. The result is typed as object,
        /// so callers cast it to RouteTableEntryModel.
        /// </summary>
        public object GetRouteTableEntry(byte[] data)
        {
            RouteTableEntryModel routeTableEntryModel = new RouteTableEntryModel()
            {
                Address = new byte[] { data[17], data[18], data[19], data[20] }.ToIntFromBigEndian(),
                ParentAddress = new byte[] { data[21], data[22], data[23], data[24] }.ToIntFromBigEndian(),
                Port = data[25],
                Hops = data[26],
                EntryConfig = BitConverter.ToInt16(new byte[] { data[27], data[28] }, 0),
                ControlStatus = BitConverter.ToInt16(new byte[] { data[29], data[30] }, 0)
            };

            return routeTableEntryModel;
        }

        public byte NextSequence
        {
            get
            {
                // Each read advances the shared counter, so reading the property twice, for
                // example once for logging, consumes two sequence numbers.
                sequence++;
                // The value wraps from 255 back to 0. The first value returned is 1.
                return unchecked((byte)sequence);
            }
        }

        public int CurrentDownloadFileSize { get; set; }

        public bool IsImportData { get; set; }

        public bool IsInAppNavigationFromImport { get; set; }

        #endregion

        #region Public functions

        /// <summary>
        /// Decodes the payload as consecutive 4-byte big-endian floats, each rounded to 5 decimal
        /// places. Reading starts at index 17 and stops before the last byte of the array, and a
        /// trailing group shorter than 4 bytes is dropped; a 26-byte array covers indices 17–24 and
        /// gives two floats. The length field in bytes 15–16 is not consulted.
        /// </summary>
        public List<float> GetFloatDataList(byte[] data)
        {
            List<float> lstFloat = new List<float>();
            int count = 0;
            float resultFloat = 0;
            List<byte> dataByte = new List<byte>();
            for (int index = 17; index < data.Length - 1; index++)
            {
                count++;
                dataByte.Add(data[index]);
                if (count == 4)
                {
                    resultFloat = (float)Math.Round(dataByte.AsEnumerable().ToFloatFromBigEndian(), 5);
                    lstFloat.Add(resultFloat);
                    count = 0;
                    dataByte = new List<byte>();
                }
            }
            return lstFloat;
        }

        /// <summary>
        /// Same grouping as GetFloatDataList (start at 17, skip the final byte, drop an incomplete
        /// tail), but each float keeps its full precision.
        /// </summary>
        public List<float> GetFloatDataListUnRounded(byte[] data)
        {
            List<float> lstFloat = new List<float>();
            int count = 0;
            float resultFloat = 0;
            List<byte> dataByte = new List<byte>();
            for (int index = 17; index < data.Length - 1; index++)
            {
                count++;
                dataByte.Add(data[index]);
                if (count == 4)
                {
                    resultFloat = dataByte.AsEnumerable().ToFloatFromBigEndian();
                    lstFloat.Add(resultFloat);
                    count = 0;
                    dataByte = new List<byte>();
                }
            }
            return lstFloat;
        }

        /// <summary>
        /// Builds a display serial from the hex digits of the first 4 bytes: digit 0 picks a letter
        /// from enumerateDeg, digits 1–2 are copied as a two-character prefix, and digits 3–7 are
        /// read as one hex number printed in decimal, left-padded to six digits. Bytes 2A B0 12 34
        /// give "2AB01234": index 2 is 'B', the prefix is "AB", 0x01234 is 4660, so the result is
        /// "ABB004660". Any failure, such as fewer than 4 bytes, returns an empty string.
        /// </summary>
        public string GetSerialNumberForDisplay(byte[] data)
        {
            try
            {
                // Index 0 is a blank and 'I' is absent, so indices 1–13 map to A–N without I.
                char[] enumerateDeg = { ' ', 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'J', 'K', 'L', 'M', 'N' };
                string hexString = BitConverter.ToString(data).Replace("-", string.Empty);
                int sernum0 = (int)new Int32Converter().ConvertFromString("0X" + hexString[0].ToString());
                string serialStr = string.Empty;
                // A leading digit of 0 or above 13 (hex E or F) falls back to the last letter,
                // 'N'.
                if (sernum0 > enumerateDeg.Length - 1 || sernum0 == 0)
                {
                    serialStr = enumerateDeg[enumerateDeg.Length - 1].ToString();
                }
                else
                {
                    serialStr = enumerateDeg[sernum0].ToString();
                }
                // Five hex digits reach at most 0xFFFFF, which is 1048575 and has seven decimal
                // digits, so PadLeft only ever adds zeros and never shortens the number.
                int sernum1 = (int)new Int32Converter().ConvertFromString("0X" + hexString[3].ToString() + hexString[4].ToString() + hexString[5].ToString() + hexString[6].ToString() + hexString[7].ToString());
                string prefix = string.Concat(hexString[1].ToString(), hexString[2].ToString());
                return $"{prefix}{serialStr}{sernum1.ToString().PadLeft(6, '0')}";
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns null rather than an empty array when value is null or empty; any other string is
        /// encoded with the given encoding.
        /// </summary>
        public byte[] GetBytesFromStringAsPerEndcoding(string value, Encoding encoding)
        {
            byte[] bytes = !string.IsNullOrEmpty(value) ? encoding.GetBytes(value) : null;
            return bytes;
        }

        /// <summary>
        /// Do a conversion from byte to 32-bit integer
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public List<int> GetIntegerDataList(byte[] data)
        {
            List<int> lstInt = new List<int>();
            int count = 0;
            List<byte> dataByte = new List<byte>();
            // Same framing as the float lists: 4-byte big-endian groups from index 17, the last
            // array byte excluded, an incomplete tail dropped.
            for (int index = 17; index < data.Length - 1; index++)
            {
                count++;
                dataByte.Add(data[index]);
                if (count == 4)
                {
                    int val = dataByte.AsEnumerable().ToIntFromBigEndian();
                    lstInt.Add(val);
                    count = 0;
                    dataByte = new List<byte>();
                }
            }
            return lstInt;
        }

        /// <summary>
        /// Returns list of Unicode data from byte array
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public List<string> GetUnicodeCharDataList(byte[] data)
        {
            List<string> lstStr = new List<string>();
            int count = 0;
            List<byte> dataByte = new List<byte>();
            for (int index = 17; index < data.Length - 1; index++)
            {
                count++;
                dataByte.Add(data[index]);
                // Each 2-byte big-endian UTF-16 unit becomes its own string, so a character that
                // needs a surrogate pair comes back as two separate entries.
                if (count == 2)
                {
                    var val = Encoding.BigEndianUnicode.GetString(dataByte.ToArray());
                    lstStr.Add(val);
                    count = 0;
                    dataByte = new List<byte>();
                }
            }
            return lstStr;
        }

        /// <summary>
        /// Returns Decimal value of Big Endian Int data from the byte array
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int GetIntFromBytes(byte[] data)
        {
            int length = GetDataLength(data);
            // A zero length field returns 0 without reading the payload.
            if (length == 0)
            {
                return 0;
            }
            byte[] bytes = data.Skip(17).Take(length).ToArray();
            // Only the first 4 payload bytes are used, so the length field must be at least 4;
            // with 1 to 3 the array is too short and the indexing throws.
            return new byte[] { bytes[0], bytes[1], bytes[2], bytes[3] }.AsEnumerable().ToIntFromBigEndian();
        }

        public int GetIntFromFourBytes(byte[] data)
        {
            int val = int.MinValue;

            // Accepts only a 23-byte message whose length field (bytes 15–16, read as a short) is
            // 4. That is 17 header bytes plus 4 payload bytes, leaving 2 more bytes that are not
            // read; any other shape returns int.MinValue.
            if (data.Length == 23)
            {
                int flag = data.Skip(15).Take(2).ToShortFromBigEndian();
                if (flag == 4)
                {
                    val = data.Skip(17).Take(4).ToIntFromBigEndian();
                }
            }

            return val;
        }

        /// <summary>
        /// Returns Decimal value of Big Endian unsigned Int data from the byte array
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public uint GetUIntFromBytes(byte[] data)
        {
            int length = GetDataLength(data);
            if (length == 0)
            {
                return 0;
            }
            byte[] bytes = data.Skip(17).Take(length).ToArray();
            // Same guard and layout as GetIntFromBytes, but the bytes are read unsigned, so FF FF
            // FF FF gives 4294967295 instead of -1.
            return new byte[] { bytes[0], bytes[1], bytes[2], bytes[3] }.AsEnumerable().ToUintFromBigEndian();
        }

        public void UpdateCurrentDeviceInfo()
        {
            // Entries 1 and 2 are read below, so the list must hold at least three entries even
            // though the check only requires one.
            if (ListAllDevInfo != null && ListAllDevInfo.Count > 0)
            {
                // Product Code: 5 for EXO
                // Family Code: 1 for EXO1, 2 for EXO2, 3 for EXO3
                var productCode = ListAllDevInfo[1]?.Value;
                var familyCode = ListAllDevInfo[2]?.Value;

                // A family code outside 1–3 leaves CurrentDeviceType unchanged. Any product code
                // other than 5 maps to EXOGO, including a null entry, which makes productCode
                // null.
                if (productCode == 5)
                {
                    // Product is EXO
                    if (familyCode == 1)
                    {
                        CurrentDeviceType = DeviceType.EXO1;
                    }
                    else if (familyCode == 2)
                    {
                        CurrentDeviceType = DeviceType.EXO2;
                    }
                    else if (familyCode == 3)
                    {
                        CurrentDeviceType = DeviceType.EXO3;
                    }
                }
                else
                {
                    CurrentDeviceType = DeviceType.EXOGO;
                }
            }
        }

        /// <summary>
        /// Returns Converted float value of big endian byte array
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public float GetFloatFromBytes(byte[] data)
        {
            // Unlike GetIntFromBytes there is no zero-length check here, so the payload must hold
            // at least four bytes or the indexing throws.
            int length = GetDataLength(data);
            byte[] bytes = data.Skip(17).Take(length).ToArray();
            return new byte[] { bytes[0], bytes[1], bytes[2], bytes[3] }.AsEnumerable().ToFloatFromBigEndian();
        }

        /// <summary>
        /// Gives the big-endian payload length stored in bytes 15 and 16 of the 17-byte header.
        /// </summary>
        public int GetDataLength(byte[] data)
        {
            // Gives a value from 0 to 65535 that is not checked against the real array size.
            return new byte[] { data[15], data[16] }.ToUshortFromBigEndian();
        }

        /// <summary>
        /// Convert the given byte data to unsigned short integer
        /// </summary>
        /// <param name="data">byte array to convert</param>
        /// <returns>an integer converted to header link id pair</returns>
        public ushort GetU16FromByteArray(byte[] data)
        {
            // Reads the first two payload bytes without checking the length field, so the array
            // needs at least 19 bytes.
            return new byte[] { data[17], data[18] }.ToUshortFromBigEndian();
        }

        /// <summary>
        /// Convert the given byte data to 32-bit unsigned integer
        /// </summary>
        /// <param name="data">byte array to convert</param>
        /// <returns>an integer converted to header link id pair</returns>
        public uint GetU32FromByteArray(byte[] data)
        {
            // Reads the first four payload bytes without checking the length field, so the array
            // needs at least 21 bytes.
            return new byte[] { data[17], data[18], data[19], data[20] }.ToUintFromBigEndian();
        }

        /// <summary>
        /// Set the live data interval.
        /// Internally, it uses the IntervalLiveData property in proper format.
        /// </summary>
        /// <param name="hours"></param>
        /// <param name="minutes"></param>
        /// <param name="seconds"></param>
        public void SetLiveDataInterval(int hours, int minutes, int seconds)
        {
            // The stored value is split only to confirm it has three ':'-separated parts, and all
            // of its old numbers are overwritten; (0, 1, 30) gives "00:01:30".
            string[] intAsTimespan = this.IntervalLiveData.Split(':');
            if (intAsTimespan != null && 3 == intAsTimespan.Length)
            {
                // Values 0–9 get a leading zero and larger values are written as they are, so 100
                // hours gives "100:…".
                intAsTimespan[0] = (hours > 9) ? hours.ToString() : "0" + hours.ToString();
                intAsTimespan[1] = (minutes > 9) ? minutes.ToString() : "0" + minutes.ToString();
                intAsTimespan[2] = (seconds > 9) ? seconds.ToString() : "0" + seconds.ToString();

                this.IntervalLiveData = String.Join(":", intAsTimespan);
            }
            else
            {
                // Reached only when the stored text does not have three parts; the arguments are
                // then ignored and the default is restored.
                this.IntervalLiveData = "00:00:01"; // Default.
            }
        }

        /// <summary>
        /// Gets the Text color of QCScore in UI as per the QC Value
        /// </summary>
        /// <param name="qcValue"></param>
        /// <returns></returns>
        public Color GetQCScoreColor(QCValue qcValue)
        {
            // Unknown, and any value not listed, gives Transparent.
            switch (qcValue)
            {
                case QCValue.Low:
                    return Color.Red;
                case QCValue.Medium:
                    return Color.Orange;
                case QCValue.High:
                    return Color.Green;
                default:
                    return Color.Transparent;
            }
        }

        /// <summary>
        /// Takes two QC as input and returns lower among them
        /// </summary>
        /// <param name="qCValue1"></param>
        /// <param name="qCValue2"></param>
        /// <returns></returns>
        public QCValue GetConsolidateQC(QCValue qCValue1, QCValue qCValue2)
        {
            // The result is the lower level, with Low below Medium below High, and Unknown on
            // either side gives Unknown, except that Low as the first argument returns Low
            // whatever the second is. (High, Medium) gives Medium and (Low, Unknown) gives Low,
            // but (Unknown, Low) gives Unknown.
            switch (qCValue1)
            {
                case QCValue.High:
                    switch (qCValue2)
                    {
                        case QCValue.High:
                            return QCValue.High;
                        case QCValue.Low:
                            return QCValue.Low;
                        case QCValue.Medium:
                            return QCValue.Medium;
                        default:
                            return QCValue.Unknown;
                    }
                case QCValue.Medium:
                    switch (qCValue2)
                    {
                        case QCValue.High:
                            return QCValue.Medium;
                        case QCValue.Low:
                            return QCValue.Low;
                        case QCValue.Medium:
                            return QCValue.Medium;
                        default:
                            return QCValue.Unknown;
                    }
                case QCValue.Low:
                    return QCValue.Low;
                default:
                    return QCValue.Unknown;
            }
        }

        /// <summary>
        /// Takes Float Value to Convert with it # Decimal point, 
        /// Returns the converted Rounded Value with given Number of Decimals
        /// </summary>
        /// <param name="valueToConvert"></param>
        /// <param name="numberOfDecimals"></param>
        /// <returns></returns>
        public string GetRoundedFloatValue(float valueToConvert, short numberOfDecimals)
        {
            // NaN is handled first because decimal.Parse cannot parse "NaN".
            if (float.IsNaN(valueToConvert))
            {
                return "NaN";
            }

            // The format becomes "0." plus one '0' per decimal, so 2 decimals gives "0.00" and
            // trailing zeros are kept: 1.5 becomes "1.50".
            string format = "0.";

            for (int i = 0; i < numberOfDecimals; i++)
            {
                format += "0";
            }

            // The float passes through its invariant-culture string into a decimal, so rounding
            // works on the printed digits rather than the binary value. Math.Round on a decimal
            // uses banker's rounding: to 2 decimals 2.675 gives 2.68 and 0.125 gives 0.12. The
            // final ToString uses the current culture, so the decimal separator may be a comma.
            return Math.Round(decimal.Parse(valueToConvert.ToString(CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture), numberOfDecimals).ToString(format);
        }

        /// <summary>
        /// Returns hash code for given string
        /// </summary>
        /// <param name="plainText"></param>
        /// <returns></returns>
        public string GetHashCode(string plainText)
        {
            // Hashes the UTF-8 bytes with SHA-512 and returns Base64, which is 88 characters for
            // any non-empty input; null or empty input returns an empty string. This overloads
            // object.GetHashCode by parameter and leaves the object hash unchanged.
            return String.IsNullOrEmpty(plainText) ? String.Empty : Convert.ToBase64String(ComputeHashCode(Encoding.UTF8.GetBytes(plainText)));
        }

        /// <summary>
        /// Calculate SHA512 Hash of the Message
        /// </summary>
        /// <param name="toBeHashed"></param>
        /// <returns></returns>
        byte[] ComputeHashCode(byte[] toBeHashed)
        {
            // A new SHA512 instance is created and disposed on each call, so no hasher state is
            // shared between calls.
            using (var shaHash = SHA512.Create())
            {
                return shaHash.ComputeHash(toBeHashed);
            }
        }

        /// <summary>
        /// Get decimal value (4-byte float) from given hex string value
        /// </summary>
        /// <param name="hexString"></param>
        /// <returns></returns>
        public float GetFloatValueFromHexString(string hexString)
        {
            // The hex text is parsed as a 32-bit integer and its bits reused as a float; GetBytes
            // and ToSingle both use machine order, so the bits pass through unchanged on any
            // endianness. "3F800000" gives 1.0, and "BF800000", above int.MaxValue, parses as a
            // negative int and gives -1.0. More than 8 hex digits overflow.
            var intResult = int.Parse(hexString, NumberStyles.AllowHexSpecifier);
            var byteResult = BitConverter.GetBytes(intResult);
            return BitConverter.ToSingle(byteResult, 0);
        }

        /// <summary>
        /// Gets the QCValue for given Parameter
        /// </summary>
        /// <param name="connectedODOSensorInfo"></param>
        /// <param name="ParamCode"></param>
        /// <returns></returns>
        public QCValue GetQCValueFromAddressDataParamListModel(AddressDataParamListModel connectedODOSensorInfo, int ParamCode)
        {
            // Returns the value of the first entry, in enumeration order, whose key has ParamCode
            // as its second element, or Unknown when none matches.
            foreach (var item in connectedODOSensorInfo.ParametersQcValues)
            {
                if (item.Key[1] == ParamCode)
                    return item.Value;
            }
            return QCValue.Unknown;
        }

        /// <summary>
        /// Returns Standard Deviation of a List
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public double GetStandardDeviation(IEnumerable<double> values)
        {
            double ret = 0;
            // An array is used as it is, and any other sequence is copied once so it is not
            // enumerated several times.
            double[] enumerable = values as double[] ?? values.ToArray();
            int count = enumerable.Count();
            // Fewer than two values give 0. The sum is divided by count, not count − 1, giving the
            // population deviation: for {2, 4} the mean is 3, the squared deviations sum to 2, and
            // sqrt(2 / 2) = 1.
            if (count > 1)
            {
                //Compute the Average      
                double avg = enumerable.Average();

                //Perform the Sum of (value-avg)^2
                double sum = enumerable.Sum(d => (d - avg) * (d - avg));

                //Put it all together
                ret = Math.Sqrt(sum / count);
            }
            return ret;
        }

        /// <summary>
        /// Returns Converted String Value as per the decimal parameters rules: Used in Data Listing, Data Calibration
        /// </summary>
        /// <param name="parameterCode"></param>
        /// <param name="rootUnit"></param>
        /// <param name="selectedUnit"></param>
        /// <param name="valueToConvert"></param>
        /// <returns></returns>
        public string GetConvertedParameterValue(int parameterCode, String rootUnit, String selectedUnit, float valueToConvert)
        {
            if (float.IsNaN(valueToConvert))
            {
                return "NaN";
            }
            else
            {
                // The range check applies to the value in its root unit, before any conversion.
                // Only the codes handled in GetMinMaxParamRange are checked, and both bounds are
                // inclusive: code 68 (0–200) with 250 returns "Over", while 200 is formatted.
                Tuple<bool, float, float> minMax = GetMinMaxParamRange(parameterCode);

                var isMinMaxEnabled = minMax.Item1;
                var minvalueToConversion = minMax.Item2;
                var maxValueToConvert = minMax.Item3;

                if (isMinMaxEnabled)
                {
                    // min max values has been apply to between these values
                    if (minvalueToConversion <= valueToConvert && valueToConvert <= maxValueToConvert)
                    {
                        return GetParamValue(parameterCode, rootUnit, selectedUnit, valueToConvert);
                    }
                    else
                    {
                        if (valueToConvert < minvalueToConversion)      //Under Range
                        {
                            return "Under";
                        }
                        else if (valueToConvert > maxValueToConvert)    // Over Range
                        {
                            return "Over";
                        }
                        return "Unknown";
                    }
                }
                else
                {
                    return GetParamValue(parameterCode, rootUnit, selectedUnit, valueToConvert);
                }
            }
        }

        /// <summary>
        /// Formats a value that passed the range check, using the UnitConversionUtility singleton
        /// for both the conversion and the decimal count.
        /// </summary>
        private string GetParamValue(int parameterCode, String rootUnit, String selectedUnit, float valueToConvert)
        {
            string Val;
            short decimals_point;
            // Units are compared case-insensitively. When they differ, the value is converted
            // first and the decimal count is chosen from the converted value; otherwise it is
            // chosen from the raw value. Both cases use the selected unit.
            if (selectedUnit.ToLower() != rootUnit.ToLower())
            {
                float conversionVal = UnitConversionUtility.Instance.GetUnitConversionValue(parameterCode, valueToConvert, selectedUnit); //unit conversion
                decimals_point = UnitConversionUtility.Instance.GetNumberOfDecimalsPointForSensorParameter(parameterCode, conversionVal, selectedUnit);
                Val = GetRoundedFloatValue(conversionVal, decimals_point);
            }
            else
            {
                decimals_point = UnitConversionUtility.Instance.GetNumberOfDecimalsPointForSensorParameter(parameterCode, valueToConvert, selectedUnit);
                Val = GetRoundedFloatValue(valueToConvert, decimals_point);
            }

            return Val;
        }

        /// <summary>
        /// Returns (enabled, min, max) for a parameter code; when the range is disabled, min and
        /// max are both 0.
        /// </summary>
        private Tuple<bool, float, float> GetMinMaxParamRange(int paramCode)
        {
            // Codes not listed in the switch keep this disabled default, so their values are never
            // reported as Under or Over.
            bool isMinMaxEnabled = false;
            float minvalueToConversation = 0;
            float maxValueToConvert = 0;

            switch (paramCode)
            {
                case 67:
                    {
                        minvalueToConversation = -115;
                        maxValueToConvert = 132;
                        isMinMaxEnabled = true;
                        break;
                    }
                case 68:
                    {
                        minvalueToConversation = 0;
                        maxValueToConvert = 200;
                        isMinMaxEnabled = true;
                        break;
                    }
                case 76:
                    {
                        minvalueToConversation = 53;
                        maxValueToConvert = 340;
                        isMinMaxEnabled = true;
                        break;
                    }
                case 77:
                    {
                        minvalueToConversation = 0;
                        maxValueToConvert = 1000;
                        isMinMaxEnabled = true;
                        break;
                    }
                case 78:
                    {
                        minvalueToConversation = 0;
                        maxValueToConvert = 200;
                        isMinMaxEnabled = true;
                        break;
                    }
            }
            return Tuple.Create(isMinMaxEnabled, minvalueToConversation, maxValueToConvert);
        }
        #endregion
    }
}
