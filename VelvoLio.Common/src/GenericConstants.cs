/*
 * Holds shared constants: user-facing messages and titles, file extensions, export delimiters,
 * timing and retry values, validation regexes and the byte layout of command frames. All of them
 * are const, so C# copies each value into the assemblies that use it. Changing a value therefore
 * takes effect only after those assemblies are rebuilt.
 */
namespace VelvoLio.Common
{
    public class GenericConstants
    {
        public const int SERIAL_NO = 2;
        /// <summary>
        /// COND_SALINITY has the same value, 19, as ODOMeasurementConstants.COND_SALINITY and
        /// ConductivityMeasurementConstants.CONDUCTIVITY_SALINITY.
        /// </summary>
        public const int COND_SALINITY = 19;
        public const int PRESSURE = 34;

        public const string NO_BLUETOOTH_CONNECTION = "No bluetooth connection";
        public const string NO_BLUETOOTH_HARDWARE = "Bluetooth not available for the device";
        public const string NO_EXOGO_CONNECTION = "Cannot connect to device. Please restart it.";
        public const string ERROR_PARSING = "Error in parsing data";
        public const string ERROR_IN_REQUEST = "Error in request";
        public const string TALRAREL_DEVICE_IDENTIFIER = "talrarel";
        public const int PAIRING_KEY = 9876;
        #region Command Construction

        public const byte SYNC = 0x7E;
        public const byte TYPE = 0x02;
        /// <summary>
        /// The frame offsets chain together: the command code at 11 plus its 4 bytes reaches 15,
        /// where the 2-byte data size starts, and 15 + 2 = 17 is where the data begins. Changing
        /// one length means moving every later index.
        /// </summary>
        public const int COMMAND_CODE_INDEX = 11;
        public const int CommandCodeLength = 4;
        public const int DATA_SIZE_INDEX = 15;
        public const int DATA_SIZE_LENGTH = 2;
        public const int DATA_INDEX = 17;
        public const int CRC_LENGTH = 2;

        /// <summary>
        /// These are single-byte codes that tell a read request apart from a write request.
        /// </summary>
        public const byte GET_CODE = 0x20;
        public const byte SET_CODE = 0x30;

        public const string START_LIVE_DATA = "Start Live Data !!";
        public const string STOP_LIVE_DATA = "Stop Live Data !!";
        public const string WIPE_AND_RECORD = "Wiping & Recording";
        public const string WIPE_AND_RECORDED = "Wiping & Recorded";
        public const string WIPING = "Wiping";
        public const string RECORDING = "Recording";
        public const string RECORDED = "Recorded";
        public const string WIPINGTEXT = "Wiping";
        public const string DATE_PLACEHOLDER = "dd/mm/yyyy";
        /// <summary>
        /// This prefix together with CSV_EXTENSION matches the literal pieces that
        /// Common.GetNewLiveRecordingFileName joins around its timestamp.
        /// </summary>
        public const string BRALEVO_MOBILE_MEASUREMENT_FILE_EXPORT = "Bralevo Measurement File Export - ";
        public const string CSV_EXTENSION = ".csv";
        public const string BIN_EXTENSION = ".bin";
        /// <summary>
        /// This value ends with CSV_EXTENSION, so an EndsWith(".csv") check also matches .bin.csv
        /// files.
        /// </summary>
        public const string BIN_CSV_EXTENSION = ".bin.csv";
        public const string CXML_EXTENSION = ".cxml";
        public const string SIT_EXTENSION = ".sit";
        public const string STABLE = "Stable";
        public const string UNSTABLE = "Unstable";
        public const string ERROR = "Error";
        public const string ALERT = "ALERT";
        public const string CONFIRM_DELETE_FILES = "Do you want to delete these files";
        public const string YES = "Yes";
        public const string NO = "No";
        public const string DEVICE_DISCONNECT_ALERT = "Unable to connect with device";
        /// <summary>
        /// The {0} placeholder is filled with string.Format, here with the device name.
        /// REQUEST_PERMISSION below works the same way.
        /// </summary>
        public const string DEVICE_INTERRUPTED_ALERT = "Connection with '{0}' interrupted.";
        public const string DOWNLOAD_FAILED_DEVICE_INTERRUPTED_ALERT = "Unable to download, Device connection interrupted";
        public const string FILE_ALREADY_DOWNLOADED = "File already downloaded";
        public const string LOW_MEMORY = "Low memory. Unable to download.";
        public const string TRANSFER_LOW_MEMORY = "Low memory. Unable to transfer files. Please clear the memory.";
        public const string LOW_BATTERY = "Low battery. Unable to download.";
        public const string WIPING_IN_PROGRESS = "Wiping in progress";
        public const string OK = "OK";
        public const string FILES_NOT_AVAILABLE_ALERT = "No imported files available at this time.";
        public const string DATA_NOT_AVAILABLE_ALERT = "Data is not available at this time.";
        public const int LiveRecordingBufferSize = 50;
        public const string RECORDED_FILES_NOT_AVAILABLE_ALERT = "No imported or recorded files available at this time.";
        public const string TEMPLATES_NOT_AVAILABLE_ALERT = "No templates available at this time.";
        public const int GRIDVIEW_RECORDS_PER_PAGE = 10;
        public const string EXIT_MESSAGE = "Press again to exit";
        public const string SITE_FOLDER_NAME = "Sites";

        public const string EXPORT_TYPE_WITHOUT_HEADER = "Without Header";
        public const string EXPORT_TYPE_WITH_HEADER = "With Header";
        /// <summary>
        /// The value 500 equals the default of CommandInfo.RepsonseWaitingTime.
        /// </summary>
        public const int BluetoothDelay = 500;
        public const int CommandRetryCount = 3;
        public const string USER_ADDED = "Successfully added user";
        public const string EXPORT_DELIMITER_COMMA = ",";
        public const string EXPORT_DELIMITER_DOT = ".";
        /// <summary>
        /// This is a real tab character. The picker label at PICKER_EXPORT_DELIMITER_TAB_VALUE
        /// escapes the backslash, so it displays the two characters \t instead.
        /// </summary>
        public const string EXPORT_DELIMITER_TAB = "\t";
        public const string PICKER_EXPORT_DELIMITER_COMMA_VALUE = "COMMA (,)";
        public const string PICKER_EXPORT_DELIMITER_DOT_VALUE = "DOT (.)";
        public const string PICKER_EXPORT_DELIMITER_TAB_VALUE = "TAB (\\t)";

        public const string AUTO_CONNECT_TITLE = "Connect to Last Instrument";
        public const string AUTO_CONNECT_MESSAGE = "Upon start-up, Bralevo will automatically scan and connect to the last connected instrument";
        public const string LOGIN_USERS_LIST_TITLE = "USERS";
        public const string CANCEL = "Cancel";
        public const string TEMPLATE_ADDED = "Template added successfully.";
        public const string TEMPLATE_ADDED_APPLIED = "Template added & applied successfully.";
        public const string CREATE_TEMPLATE = "Create Template";
        public const string EDIT_TEMPLATE = "Edit Template";
        public const string DEPLOYMENT_TEMPLATES = "Deployment Templates";
        public const string DEPLOYMENT_SEARCH_RESULTS = "Results";
        #endregion

        /// <summary>
        /// The \n splits the alert into two lines.
        /// </summary>
        public const string FACTORY_CALIBRATE_ALERT = "Factory calibrate will erase all previous data. \nAre you sure you want to factory calibrate?";
        public const string DEPLOYMENT_ACTIVE_ALERT = "A deployment is active. It must be stopped before proceeding with calibration.";
        public const string DEPLOYMENT_ACTIVE_TITLE_FACTORY_RESET = "Can't Factory Reset Calibration";
        public const string DEPLOYMENT_ACTIVE_TITLE_CALIBRATION = "Calibration Unavailable";
        public const string START_DEPLOYMENT = "Start Deployment";
        public const string STOP_DEPLOYMENT = "Stop Deployment";
        public const string DEPLOYMENT = "Deployment";
        public const string DEPLOYMENT_STOP_FAILED_MESSAGE = "Failed to Stop Deployment";
        public const string DEPLOYMENT_STATUS_FAILED_MESSAGE = "Failed to get Deployment status";
        public const string TEMPLATE_UPDATED = "Template updated successfully.";
        public const string TEMPLATE_UPDATED_APPLIED = "Template updated & applied successfully.";
        public const string DEPLOYMENT_SUCCESS_ALERT = "Deployment success.";
        public const string DEPLOY_TEMPLATE_TITLE = "Deploy";
        public const string DEPLOY_TEMPLATE_MESSAGE = "Do you want to deploy the template to the sonde now ?";
        public const string DEPLOY_LATER = "Later";
        public const string DEPLOY_NOW = "Now";
        public const string DEPLOYMENT_STARTED = "Deployment started.";
        public const string DEPLOYMENT_STOPPED = "Deployment stopped.";
        public const string DEVICE_SETTING_SAVED = "Device setting saved.";
        public const string REQUEST_PERMISSION = "'{0}' Permission required";
        public const string SETTINGS = "Settings";
        /// <summary>
        /// Accepts one or more words made of letters, digits, underscores or hyphens, separated by
        /// single spaces. "Lake 2_north" matches, while "Lake  2" (double space) and " Lake"
        /// (leading space) fail.
        /// </summary>
        public const string SITE_NAME_REGEX = @"^[a-zA-Z0-9_-]+( [a-zA-Z0-9_-]+)*$";
        /// <summary>
        /// Expects latitude and longitude separated by a semicolon, with optional whitespace after
        /// it. Latitude runs from -90 to 90 and longitude from -180 to 180, each with optional
        /// decimals. For example, "45.5; -122.6" matches, but "91;0" and "45.5,-122.6" fail.
        /// </summary>
        public const string LAT_LONG_REGEX = @"^[-+]?([1-8]?\d(\.\d+)?|90(\.0+)?);\s*[-+]?(180(\.0+)?|((1[0-7]\d)|([1-9]?\d))(\.\d+)?)$";
        public const string TRANSFER_BIN_NOT_POSSIBLE = "To transfer .bin files, Please use Transfer .bin file";

        public const string Bralevo = "Bralevo";
        public const string NO_DATA = "No Data";
        /// <summary>
        /// Gives twelve digits with no separators: month, day, two-digit year, 24-hour hour,
        /// minutes and seconds. This differs from the 12-hour "hh" format used by
        /// Common.GetNewLiveRecordingFileName.
        /// </summary>
        public const string CSV_DATE_FORMAT = "MMddyyHHmmss";
        /// <summary>
        /// These codes are strings, unlike the int constants elsewhere. CONDUCTIVITY_PARAM_CODE
        /// "18" matches ConductivityMeasurementConstants.CONDUCTIVITY_USCM.
        /// </summary>
        public const string RESISTIVITY_PARAM_CODE = "93";
        public const string CONDUCTIVITY_PARAM_CODE = "18";
        public const string SIGMA_PARAM_CODE = "97";
        public const string SIGMA_T_PARAM_CODE = "98";
        public const string UNDER = "Under";
        public const string OVER = "Over";
        public const string UNKNOWN = "Unknown";
        public const string NAN = "NaN";
        /// <summary>
        /// Starts with a space so it can be appended directly after a site name. SITE_UPDATED works
        /// the same way.
        /// </summary>
        public const string SITE_ADDED = " site added successfully.";
        public const string SITE_UPDATED = " site updated successfully.";
        public const string SITE_LIST_TITLE = "SITES";
        /// <summary>
        /// These are column titles for exported recorded-data CSV headers.
        /// </summary>
        public const string RECORDED_DATA_CSV_DATE = "Date (MM/DD/YYYY)";
        public const string RECORDED_DATA_CSV_TIME = "Time (hh:mm:ss tt)";
        public const string RECORDED_DATA_CSV_TIME_FRACT = "Time (Fract. Sec)";

    }
}
