/*
 * Holds the general settings shown on a settings page: the CSV delimiter choices, the chosen CSV
 * delimiter and export type, and the Bluetooth auto-connect flag. The constructor fills the
 * delimiter labels, loads the two CSV choices from the database preference store through
 * DBController and reads auto-connect from the device Preferences. Each setter raises a property
 * change so that bound views refresh.
 */
using Microsoft.AppCenter.Crashes;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using VelvoLio.Controllers.Database;
using VelvoLio.Controllers.Functionality;

namespace VelvoLio.Shared.ViewModels.App_Setting
{
    public class GeneralSettingPageViewModel : VMBase
    {
        /// <summary>
        /// The setter raises a change only when a different list instance is assigned, so adding
        /// items to the same list notifies nothing.
        /// </summary>
        private List<string> _delimiterList;
        public List<string> DelimiterList
        {
            get
            {
                return _delimiterList;
            }
            set
            {
                if (_delimiterList != value)
                {
                    _delimiterList = value;
                    OnPropertyChanged(nameof(DelimiterList));
                }
            }
        }
        private string _selectedCSVDelimitingChar;
        public string SelectedCSVDelimitingChar
        {
            get
            {
                // A null stored value, such as when no preference has been saved yet, reads back
                // as the first delimiter label, so this getter never returns null.
                if (_selectedCSVDelimitingChar == null)
                {
                    return "COMMA (,)";
                }
                else
                {
                    return _selectedCSVDelimitingChar;
                }
            }
            set
            {
                _selectedCSVDelimitingChar = value;
                OnPropertyChanged(nameof(SelectedCSVDelimitingChar));
            }
        }
        private string _selectedCSVExportType;
        public string SelectedCSVExportType
        {
            get
            {
                // Uses the same fallback as the delimiter: a null stored value reads as "With
                // Header".
                if (_selectedCSVExportType == null)
                {
                    return "With Header";
                }
                else
                {
                    return _selectedCSVExportType;
                }
            }
            set
            {
                _selectedCSVExportType = value;
                OnPropertyChanged(nameof(SelectedCSVExportType));
            }
        }

        /// <summary>
        /// Starts from the "BluetoothAutoConnect" key, with false when the key is absent; the
        /// constructor reads the same key again.
        /// </summary>
        bool _isBluetoothDeviceAutoConnect = Preferences.Get("BluetoothAutoConnect", false);
        public bool IsBluetoothDeviceAutoConnect
        {
            get
            {
                return _isBluetoothDeviceAutoConnect;
            }
            // Setting the value only updates the field and notifies the view; nothing in this
            // class writes it back to Preferences.
            set
            {
                _isBluetoothDeviceAutoConnect = value;
                OnPropertyChanged(nameof(IsBluetoothDeviceAutoConnect));
            }
        }
        public GeneralSettingPageViewModel()
        {
            // The getter's fallback "COMMA (,)" is the first label here, so a default selection
            // lines up with an entry in this list.
            DelimiterList = new List<string>() { "COMMA (,)", "DOT (.)", "TAB (\\t)" };
            SelectedCSVDelimitingChar = DBController.Instance.GetPreference("SelectedCSVDelimitingChar");
            SelectedCSVExportType = DBController.Instance.GetPreference("SelectedCSVExportType");
            IsBluetoothDeviceAutoConnect = Preferences.Get("BluetoothAutoConnect", false);
        }
    }
}
