/*
 * Maps a command code plus a two-element measurement pair to the IResponseParser object that
 * decodes that command's response, and keeps every parser it builds in a cache so later requests
 * with the same key get the same object. Callers reach it through the lazily created shared
 * Instance. GetCommandParser first asks GetExistingParser for a cached match and builds a new
 * parser only on a miss. The pair decides which of two command-code tables is used, so one code
 * can yield different parsers depending on the device. Dispose empties the cache and drops the
 * shared instance.
 */
using VelvoLio.Commands.Common;
using VelvoLio.Commands.Specific;
using VelvoLio.Commands.Specific.Conductivity;
using VelvoLio.Commands.Shared;
using VelvoLio.Interface;
using VelvoLio.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelvoLio.Parser
{
    public class CommandParser : IDisposable
    {
        #region Constructor
        /// <summary>
        /// Backing field for the shared instance. It stays null until Instance is first read, and
        /// Dispose resets it to null, but only when the cache exists.
        /// </summary>
        private static CommandParser instance = null;
        public static CommandParser Instance
        {
            get
            {
                // The object is created on first access and every later read returns it, so all
                // callers share the cache below until Dispose runs.
                if (instance == null)
                {
                    instance = new CommandParser();
                }
                return instance;
            }
        }
        /// <summary>
        /// Cache of parsers already built, with one entry per command code and measurement pair.
        /// GetCommandParser creates it on first need and searches it only through
        /// GetExistingParser.
        /// </summary>
        private List<CommandParserModel> commandList;

        /// <summary>
        /// Returns the fixed value 2 and reads no state.
        /// </summary>
        public int GetSerialNumberRequest
        {
            get
            {
                return 2;
            }
        }

        #endregion

        #region Methods- Dispose
        public void Dispose()
        {
            // If the cache was never created, nothing is reset, including the shared instance.
            // Otherwise the cache is emptied and the next Instance read builds a fresh parser with
            // an empty cache.
            if (commandList != null)
            {
                commandList.Clear();
                commandList = null;
                instance = null;
            }
        }

        #endregion

        #region Get command parser
        /// <summary>
        /// This method is to find the command parser.
        /// Checks in internal list to retrive the command parser and returns back
        /// else creates an instance of command parser depending up on the device and command and returns back the same.
        /// </summary>
        /// <param name="commandCode"> command code</param>
        /// <param name="deviceMeasurement"> device measurement</param>
        /// <returns></returns>
        public IResponseParser GetCommandParser(byte commandCode, int[] deviceMeasurement)
        {
            // A null pair is treated as {0, 0}. That pair is not in the list checked below, so it
            // always selects the second table; for example, code 2 with null gives
            // DeviceInfoCommand.
            if (deviceMeasurement == null)
            {
                deviceMeasurement = new int[2];
                deviceMeasurement[0] = deviceMeasurement[1] = 0;
            }

            // A cache hit returns the stored parser object itself, so one parser object serves
            // every later response with this code and pair.
            IResponseParser parser = GetExistingParser(commandCode, deviceMeasurement);

            if (parser != null)
            {
                return parser;
            }

            // The first table applies only when the first element is 0 and the second is one of
            // the values listed here. Any other pair, including any first element other than 0,
            // falls to the else branch. Example: code 2 with {0, 21} yields
            // UserCalibarationInputs, while code 2 with {0, 1} yields DeviceInfoCommand.
            if (deviceMeasurement[0] == 0 && deviceMeasurement[1] == 21
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 14
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 18
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 24
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 17
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 80
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 77
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 74
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 68
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 46
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 55
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 38
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 39
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 8
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 9
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 10
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 79
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 16
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 19
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 36
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 3
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 6
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 4
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 58
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 59
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 32
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 33
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 26
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 31
                           || deviceMeasurement[0] == 0 && deviceMeasurement[1] == 34)
            {
                // A code not listed in this table leaves parser null, so nothing is cached and
                // null is returned to the caller.
                switch (commandCode)
                {
                    case 0:
                        parser = new GetData();
                        break;
                    case 2:
                        parser = new UserCalibarationInputs();
                        break;
                    case 4:
                        parser = new UserPolynomialCalibrationTime();
                        break;
                    case 5:
                        parser = new UserCalibarationCoefficients();
                        break;

                    case 9:
                        parser = new UserCalibrationValidation();
                        break;
                    case 16:
                        parser = new VelvoLio.Commands.Shared.SensorRange();
                        break;
                    case 17:
                        parser = new TemporaryParameterList();
                        break;
                    case 18:
                        parser = new TemporaryListData();
                        break;
                    case 19:
                        parser = new CalibrationStatus();
                        break;
                    case 20:
                        parser = new QCScore();
                        break;
                    case 21:
                        parser = new SupportedCalibrationPoints();
                        break;
                    case 22:
                        parser = new RawDataCode();
                        break;
                    case 23:
                        parser = new RawDataValue();
                        break;
                    case 13:
                        parser = new TemporaryUserCalCoefficients();
                        break;
                    case 255:
                        // Code 255 is split again by pair: {0, 8} gets InstantaneousRaw, and any
                        // other pair reaching this table gets WiperStatus.
                        if (deviceMeasurement[0] == 0 && deviceMeasurement[1] == 8)
                        {
                            parser = new Commands.Specific.OpticalDissolvedOxygen.InstantaneousRaw();
                        }
                        else if (deviceMeasurement[0] == 255 && deviceMeasurement[1] == 1)
                        {
                            parser = new Commands.Specific.Hipster.IDString();
                        }
                        else
                        {
                            parser = new Commands.Specific.Sonde.WiperStatus();
                        }
                        break;
                    case 24 /*SelectedReferenceTemperature*/:
                        parser = new SelectedReferenceTemperature();
                        break;

                    case 245 /*DepthOffset*/:
                        parser = new Commands.Specific.Pressure.DepthOffset();
                        break;
                    case 246 /*DucerMounting*/:
                        parser = new Commands.Specific.Pressure.DucerMounting();
                        break;
                    case 247 /*Latitude*/:
                        parser = new Commands.Specific.Pressure.Latitude();
                        break;
                    case 248 /*Altitude*/:
                        parser = new Commands.Specific.Pressure.Altitude();
                        break;
                    case 234 /*TdsCoefficient*/:
                        parser = new TDSCoefficient();
                        break;
                    case 236 /*CellConstant*/:
                        parser = new CellConstantFactory();
                        break;
                    case 8 /*TempCoCoefficient*/:
                        parser = new TempcoCoefficients();
                        break;
                    case 239 /*MembraneReplacementTime*/:
                        parser = new Commands.Specific.OpticalDissolvedOxygen.MembraneReplacementTime();
                        break;
                    case 253 /*MembraneSerialNumber*/:
                        parser = new Commands.Specific.OpticalDissolvedOxygen.MembraneSerialNumber();
                        break;


                }

            }

            else
            {
                // This second table is used for every pair outside the list above. Codes 2, 5, 9,
                // 13, 24, 234, 239, 246, 248, 253 and 255 map to different parser types here than
                // in the first table, while 18 and 20 map to the same types in both.
                switch (commandCode)
                {
                    case 1:
                        parser = new AllDeviceInfo();
                        break;
                    case 2:
                        parser = new DeviceInfoCommand();
                        break;
                    case 3:
                        parser = new DeviceSWVersion();
                        break;
                    case 5:
                        parser = new MfgSerialNumber();
                        break;

                    case 9:
                        parser = new MaxDataSize();
                        break;
                    case 12:
                        parser = new CodeUploadConfiguration();
                        break;
                    case 13:
                        parser = new CodeUploadPacket();
                        break;
                    case 14:
                        parser = new InitiateCodeUpload();
                        break;

                    case 18:
                        parser = new TemporaryListData();
                        break;
                    case 21:
                        parser = new RouteTableEntry();
                        break;
                    case 23:
                        parser = new SDI12Address();
                        break;
                    case 24:
                        parser = new DataListParameters();
                        break;
                    case 25:
                        parser = new ListData();
                        break;
                    case 26:
                        parser = new SDI12ID();
                        break;
                    case 20:
                        parser = new QCScore();
                        break;
                    case 30:
                        parser = new CodeUploadConfigurationExtended();
                        break;
                    case 31:
                        parser = new CodeUpdateUpperAddress();
                        break;
                    case 35:
                        parser = new DisableEnvironmentalStimulus();
                        break;
                    case 41:
                        parser = new AveragingMode();
                        break;
                    case 42:
                        parser = new TemporarilyDisableAveragingMode();
                        break;
                    case 43:
                        // Codes 43 and 44 hand out shared Instance objects rather than new ones,
                        // so the cache can hold the same object under several pairs.
                        parser = AddressedDataParamList.Instance;
                        break;
                    case 44:
                        parser = AddressedDataList.Instance;
                        break;
                    case 45:
                        parser = new RouteTable();
                        break;
                    case 240:
                        parser = new Commands.Specific.Sonde.FileGetStart();
                        break;
                    case 239:
                        parser = new Commands.Specific.Sonde.FileGetNext();
                        break;
                    case 246:
                        parser = new Commands.Specific.Sonde.LoggingSpaceRemaining();
                        break;
                    case 244:
                        parser = new Commands.Specific.HandHeld.BatteryCapacityRemaining();
                        break;
                    case 253:
                        parser = new Commands.Specific.Sonde.SondeIDString();
                        break;
                    case 248:
                        parser = new Commands.Specific.Sonde.StartLogging();
                        break;
                    case 242:
                        // Pair {0, 1} gets FileDirectory, and every other pair gets Wiper.Move.
                        if ((deviceMeasurement != null) && deviceMeasurement[0] == 0 && deviceMeasurement[1] == 1)
                        {
                            parser = new Commands.Specific.Sonde.FileDirectory();
                        }
                        else
                        {
                            parser = new Commands.Specific.Wiper.Move();
                        }
                        break;
                    case 235:
                        parser = new Commands.Specific.Sonde.WipingInterval();
                        break;
                    case 201:
                        parser = new Commands.Specific.Sonde.StartWiper();
                        break;
                    case 255:
                        // Pair {255, 1} gets Hipster.IDString, and any other pair gets
                        // WiperStatus.
                        if (deviceMeasurement[0] == 255 && deviceMeasurement[1] == 1)
                        {
                            parser = new Commands.Specific.Hipster.IDString();
                        }
                        else
                        {
                            parser = new Commands.Specific.Sonde.WiperStatus();
                        }
                        break;
                    // Codes 224 and 249 share one parser type, but each is cached as its own
                    // object under its own code.
                    case 224:
                    case 249:
                        parser = new Commands.Specific.Sonde.TimeOrDate();
                        break;
                    case 234:
                        parser = new Commands.Specific.Hipster.GPSChipPower();
                        break;
                    case 252:
                        parser = new Commands.Specific.Hipster.AutoShutoff();
                        break;
                }
            }
            // The cache is created here on the first call that reaches this point, so a fresh
            // instance after Dispose starts with an empty cache.
            if (commandList == null)
            {
                commandList = new List<CommandParserModel>();
            }
            if (parser != null)
            {
                // Only non-null parsers are cached. The entry keeps the pair used for lookup,
                // which is the {0, 0} substitute when the caller passed null, so a later null
                // request hits this same entry.
                commandList.Add(new CommandParserModel
                {
                    CommandID = commandCode,
                    DeviceMeasurement = deviceMeasurement,
                    CommandParser = parser
                });

            }
            return parser;
        }
        //get existing
        private IResponseParser GetExistingParser(byte commandCode, int[] deviceMeasurement)
        {
            if (commandList == null || commandList.Count == 0)
            {
                return null;
            }
            // Linear search that returns the parser of the first entry whose code and both pair
            // elements match; a miss returns null. Both the stored and the given arrays are read
            // at indexes 0 and 1.
            return commandList.Where(data => data.CommandID == commandCode && data.DeviceMeasurement[0] == deviceMeasurement[0] && data.DeviceMeasurement[1] == deviceMeasurement[1])
                              .Select(data => data.CommandParser)
                              .FirstOrDefault();
        }
        #endregion
    }
}
