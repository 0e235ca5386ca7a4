/*
 * Groups the app's fixed strings as public constants in separate classes: menu titles, user-facing
 * error messages, a localization id prefix, preference key names, support contact details and
 * folder names. It also declares an attribute that attaches a name and a key value to whatever it
 * decorates. Because these are const fields, C# copies their values into every assembly that
 * references them, so changing a value means rebuilding those assemblies too.
 */
using System;

namespace VelvoLio.Common
{
    /// <summary>
    /// CREATE_SITE and CREATE_NEW_SITE hold different text, so code comparing against one will not
    /// match the other.
    /// </summary>
    public class MenuTitle
    {
        public const string DASHBOARD = "Dashboard";
        public const string DATA_MANAGEMENT = "Data Management";
        public const string MANAGE_RECORD_DATA = "Manage Recorded Data";
        public const string IMPORT_SONDE_DATA = "Import Sonde Data";
        public const string TRANSFER_BIN_FILE = "Transfer .bin file";
        public const string SITE_MANAGEMENT = "Site Management";
        public const string MANAGE_SITE = "Manage Site";
        public const string CREATE_SITE = "Create Site";
        public const string DEPLOYMENT = "Deployment";
        public const string CALIBRATION = "Calibration";
        public const string CALIBRATION_SENSOR = "Calibrate Sensor";
        public const string CALIBRATION_RECORDS = "Calibrate Records";
        public const string SENSOR_REMINDER = "Sensor Reminder";
        public const string DEVICE_SETTING = "Device Setting";
        public const string APP_SETTING = "App Setting";
        public const string CONTACT_TALRAREL = "Contact TALRAREL";
        public const string CONTACT_TALRAREL_CALL = "Call TALRAREL Support";
        public const string CONTACT_TALRAREL_EMAIL = "Email TALRAREL Support";
        public const string VIEW_RECORDED_DATA = "View Recorded Data";
        public const string CREATE_NEW_SITE = "Create New Site";
    }

    /// <summary>
    /// Error text shown as-is, apart from SITE_EXIST, which is built to follow other text.
    /// </summary>
    public class ErrorMessage
    {
        public const string USER_ID_REQUIRED = "User id required";
        public const string PASSWORD_REQUIRED = "Password required";
        public const string USER_EXIST = "User already exist";
        public const string USER_NOT_EXIST = "User doesn't exist. Please sign up.";
        public const string TEMPLATE_EXIST = "Template already exist.";
        public const string TEMPLATE_NAME_REQUIRED = "Template name required.";
        public const string LOGGING_INTERVAL_REQUIRED = "Logging interval time can't be zero.";
        public const string SITE_NAME_REQUIRED = "Site name required.";
        /// <summary>
        /// The leading space lets a site name go in front, e.g. "Lake" + SITE_EXIST gives "Lake
        /// site already exist.".
        /// </summary>
        public const string SITE_EXIST = " site already exist.";
        public const string ERROR_OCCURED = "Error occured.";
        public const string USER_NAME_NOT_VALID = "User name is not valid";
    }

    public class LocalizationId
    {
        /// <summary>
        /// The trailing underscore marks this as a prefix, e.g. appending "PH" gives
        /// "ID_CALIBRATION_PARAMETER_PH".
        /// </summary>
        public const string CALIBRATION_PARAMETER = "ID_CALIBRATION_PARAMETER_";
    }

    /// <summary>
    /// Each value is the key name under which a setting is looked up; renaming a key means a value
    /// saved under the old name is no longer found by it.
    /// </summary>
    public class PreferencesKeys
    {
        public const string REQUIRE_USER_LOGIN = "RequireUserLogin";
        public const string LOGGEDIN_USERNAME = "LoggedinUserName";
        public const string BLUETOOTH_AUTOCONNECT = "BluetoothAutoConnect";
        public const string REQUESTING_FOR_FIRST_TIME = "RequestForFirstTime";
        public const string SELECTED_SITE = "SelectedSite";
        public const string SELECTED_CSV_DELIMITING_CHAR = "SelectedCSVDelimitingChar";
        public const string SELECTED_CSV_EXPORT_TYPE = "SelectedCSVExportType";
    }

    public class ContactDetails
    {
        public const string TALRAREL_PHONENUMBER = "+1 (555) 010-0100";
        public const string TALRAREL_EMAIL = "support@vendor.example";
        public const string EMAIL_SUBJECT = "TALRAREL Support";
        public const string EMAIL_BODY_TEXT = "Support from Bralevo";
    }

    /// <summary>
    /// These are single folder names rather than full paths. The dot at the start of
    /// TEMP_FOLDER_NAME makes the folder hidden on Unix-like file systems such as Android's.
    /// </summary>
    public class DirectoryPath
    {
        public const string DATA_MANAGEMENT = "Data Management";
        public const string LOG = "Log";
        public const string CALIBRATION = "Calibration";
        public const string TEMP_FOLDER_NAME = ".Temp";
    }

    /// <summary>
    /// With no AttributeUsage declared, the defaults apply: it can go on any target, at most once
    /// per target, and it is inherited. Name and KeyValue stay null unless set through named
    /// arguments, e.g. [EnumValueData(Name = "x", KeyValue = "y")].
    /// </summary>
    public class EnumValueDataAttribute : Attribute
    {
        private string _name;

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        private string _keyValue;
        public string KeyValue
        {
            get
            {
                return _keyValue;
            }
            set
            {
                _keyValue = value;
            }
        }
    }
}
