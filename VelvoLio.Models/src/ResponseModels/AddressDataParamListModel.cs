/*
 * Describes one instrument reported on the bus in a data frame: its address, port, parameter
 * codes, firmware, serial number, QC values and a model string. A fixed lookup table turns the
 * model string into a HardwareType, either afresh on each GetHardwareType call or once through the
 * cached HardwareType property. IsSameAddress compares a four-byte address with this instrument's
 * address.
 */
using VelvoLio.Models.Domain.Common;
using VelvoLio.Models.Domain.Enums;
using System.Collections.Generic;
using System.Drawing;

namespace VelvoLio.Models.ResponseModels
{
    public class AddressDataParamListModel
    {
        /// <summary>
        /// Cache behind the HardwareType property. The getter recomputes it whenever it holds
        /// HardwareType.Unknown.
        /// </summary>
        private HardwareType _hardwareType;

        /// <summary>
        /// Sequence number of the data frame. Used to know to which data frame this data belongs to.
        /// </summary>
        public int Sequence { get; set; }

        /// <summary>
        /// An instrument address on the GEMS bus.
        /// </summary>
        public byte[] Address { get; set; }

        /// <summary>
        /// The number of parameters for a given instrument
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// The port number where the instrument is connected to.
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Stores the list of parameter codes. Depends on the instrument whether it have 1 parameter or 3 max
        /// </summary>
        public List<int> ListCode { get; set; }

        public string FirmwareVersion { get; set; }

        public string DisplayPort { get; set; }

        public string CompositeModelInfo { get; set; }

        /// <summary>
        /// Maps the model string on every call, so it reflects a changed CompositeModelInfo, unlike
        /// the cached property.
        /// </summary>
        public HardwareType GetHardwareType()
        {
            return GetHardwareTypeFromModelString(CompositeModelInfo);
        }

        /// <summary>
        /// When the cache holds Unknown, the getter maps CompositeModelInfo and stores the result.
        /// An unrecognised or null string maps to Unknown again, so the lookup repeats on later
        /// reads until it succeeds. After that, a changed CompositeModelInfo no longer affects this
        /// property.
        /// </summary>
        public HardwareType HardwareType
        {
            get
            {
                if (_hardwareType == HardwareType.Unknown)
                {
                    _hardwareType = GetHardwareTypeFromModelString(CompositeModelInfo);
                }

                return _hardwareType;
            }
        }

        public string SerialNumber { get; set; }
        public string InstrumentId { get; set; }

        //Key - ParameterCode, Value - QCValue
        public Dictionary<int, int> ParameterQcValues { get; set; }

        /// <summary>
        /// Represents dictionary of parameter code and instance of <see cref="Domain.Enums.QCValue"/>
        /// </summary>
        public Dictionary<byte[], QCValue> ParametersQcValues { get; set; }

        /// <summary>
        /// The integer QC value starts at -1, the QcScore at Unknown and the colour at Transparent
        /// until assigned.
        /// </summary>
        public int QCValue { get; set; } = -1;

        /// <summary>
        /// Inside this class the simple name QCValue refers to the int property above, so the enum
        /// has to be named in full here.
        /// </summary>
        public QCValue QcScore { get; set; } = VelvoLio.Models.Domain.Enums.QCValue.Unknown;

        public Color QCColor { get; set; } = Color.Transparent;

        /// <summary>
        /// Both QC dictionaries start empty rather than null. The one keyed by byte[] uses the
        /// default comparer, which compares arrays by reference, so a lookup matches only the same
        /// array instance, not an equal copy.
        /// </summary>
        public AddressDataParamListModel()
        {
            ParameterQcValues = new Dictionary<int, int>();
            ParametersQcValues = new Dictionary<byte[], QCValue>();
        }

        /// <summary>
        /// Returns true only when both addresses are non-null, exactly four bytes long and equal
        /// byte for byte. For example, {0,0,1,2} against {0,0,1,2} is true, while a null or
        /// three-byte address gives false even if the other one is the same.
        /// </summary>
        public bool IsSameAddress(byte[] address)
        {
            if (Address == null || address == null)
            {
                return false;
            }

            // Rejecting any length other than four before the loop also keeps the index within
            // bounds for both arrays.
            if (Address.Length != 4 || address.Length != 4)
            {
                return false;
            }

            for (int i = 0; i < 4; i++)
            {
                if (Address[i] != address[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Maps a dotted model string to a HardwareType by exact text match. No trimming or parsing
        /// is done, so "1.1.09" or a string with spaces falls through to Unknown.
        /// </summary>
        HardwareType GetHardwareTypeFromModelString(string model)
        {
            if (model != null)
            {
                // Several strings can share one type; for example, "1.5.3" and "1.5.4" both give
                // EXO_Sonde_3.
                switch (model)
                {
                    case "1.1.9":
                    case "1.1.11":
                    case "1.1.1":
                    case "1.1.7":
                        return HardwareType.PH_ORP;

                    case "1.1.8":
                    case "1.1.10":
                    case "1.1.12":
                    case "1.1.2":
                        return HardwareType.PH;

                    case "1.1.3":
                        return HardwareType.Ammonium;

                    case "1.1.4":
                        return HardwareType.Potasium;

                    case "1.1.5":
                        return HardwareType.Nitrate;

                    case "1.1.6":
                        return HardwareType.Chloride;

                    case "1.2.1":
                        return HardwareType.Optical_DO;

                    case "1.3.1":
                        return HardwareType.Conductivity;

                    case "1.3.2":
                        return HardwareType.Wet_Cal_Cond_Temp;

                    case "1.3.3":
                        return HardwareType.High_Accuracy_Cond_Temp;

                    case "1.3.4":
                        return HardwareType.Wiped_Conductivity;

                    case "1.3.65535":
                        return HardwareType.Mfg_Tester_For_Cond_For_CT_Probe;

                    case "1.4.1":
                        return HardwareType.Turbidity;

                    case "1.5.1":
                        return HardwareType.EXO_Sonde_1;

                    case "1.5.2":
                        return HardwareType.EXO_Sonde_2;

                    case "1.5.3":
                    case "1.5.4":
                        return HardwareType.EXO_Sonde_3;

                    case "1.6.1":
                        return HardwareType.TAL_PC;

                    case "1.6.2":
                        return HardwareType.TAL_PE;

                    case "1.7.1":
                        return HardwareType.Depth_Non_Vented_0_250m;

                    case "1.7.2":
                        return HardwareType.Depth_Non_Vented_0_100m;

                    case "1.7.3":
                        return HardwareType.Depth_Non_Vented_0_10m;

                    case "1.7.4":
                        return HardwareType.Depth_Vented_0_10m;

                    case "1.8.1":
                        return HardwareType.Wiper;

                    case "1.9.1":
                        return HardwareType.SOA;

                    case "1.11.1":
                        return HardwareType.fDOM;

                    case "1.12.1":
                        return HardwareType.METAL;

                    case "1.14.1":
                        return HardwareType.TEST;

                    case "1.14.2":
                        return HardwareType.TEST_HACT;

                    case "1.14.3":
                        return HardwareType.Phloptode;

                    case "1.15.1":
                    case "1.15.2":
                        return HardwareType.Deep_UV;

                    case "1.16.1":
                    case "1.16.2":
                        return HardwareType.SOA_DCP_2;

                    case "1.17.1":
                        return HardwareType.EXOGO;

                    case "1.18.1":
                        return HardwareType.PAR;

                    case "1.19.1":
                        return HardwareType.Tryptophan;

                    case "1.20.1":
                        return HardwareType.Optical_Nox;

                    case "2.1.1":
                        return HardwareType.VF;

                    case "3.1.1":
                        return HardwareType.ODO_CT;

                    case "3.1.2":
                        return HardwareType.ODO_T;

                    case "3.2.1":
                        return HardwareType.TURB_T;

                    case "3.5.1":
                    case "3.5.4":
                        return HardwareType.Bulkhead;

                    // This group mixes strings beginning with 3.10 and 1.10, so the leading part
                    // of the string alone does not decide the type.
                    case "3.10.1":
                    case "3.10.2":
                    case "3.10.3":
                    case "3.10.4":
                    case "3.10.5":
                    case "1.10.1":
                    case "1.10.2":
                    case "1.10.3":
                    case "3.10.6":
                        return HardwareType.Handheld;

                    case "65100.14.0":
                        return HardwareType.ProDOO;

                    // Any string not listed here yields Unknown.
                    default:
                        return HardwareType.Unknown;
                }
            }

            // A null model string also yields Unknown, which the HardwareType property does not
            // cache.
            return HardwareType.Unknown;
        }
    }
}
