/*
 * Backs a settings page for one connected instrument or sensor, chosen by the HardwareType given
 * to the constructor. The constructor builds a settings controller and a settings object for each
 * hardware family. GetDeviceSettings then reads the current values for the selected family only,
 * turns on that family's layout flag and fills the bindable properties. Setters for the shut-off
 * time and the optical DO coefficients rerun validation into IsDOFormValid, and two single-choice
 * lists mirror their checked entry into MountingOption and ReferenceTemp. SaveApplyButtonCommand
 * reads the settings for the same family again, copies the edited values over them and writes them
 * back through the controller. On success it opens the device setting list page and shows a
 * confirmation alert.
 */
using VelvoLio.Controller.Functionality;
using VelvoLio.Controllers.Functionality.ExoSettings;
using VelvoLio.Localization.Resx;
using VelvoLio.Models;
using VelvoLio.Models.Domain.Common;
using VelvoLio.Models.Domain.ExoSettings;
using VelvoLio.Models.ResponseModels;
using VelvoLio.Shared.Helpers;
using VelvoLio.Shared.Pages.DeviceSetting;
using VelvoLio.Shared.ViewModels.DataModels;
using VelvoLio.Shared.Views;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace VelvoLio.Shared.ViewModels.DeviceSetting
{
    /// <summary>
    /// Holds fields for every hardware family at once. Only the family matching DeviceType is
    /// loaded, shown and saved; fields for the other families keep their defaults.
    /// </summary>
    public class DeviceDetailViewModel : VMBase
    {

        #region Mounting type
        /// <summary>
        /// Two fixed entries, Moving at index 0 and Fixed at index 1. The index of the checked
        /// entry is what goes into MountingOption, not the name.
        /// </summary>
        private ObservableCollection<MountingType> _mountingTypes;
        public ObservableCollection<MountingType> MountingTypes
        {
            get { return _mountingTypes; }
            set { this._mountingTypes = value; OnPropertyChanged("MountingTypes"); }
        }
        /// <summary>
        /// The mounting entry that is checked now. OnMountingItemSelected unchecks it when another
        /// entry is picked, which keeps the list single-choice.
        /// </summary>
        public MountingType lastItemChecked;
        #endregion

        #region Reference Temp
        /// <summary>
        /// Two fixed entries, 20 ℃ at index 0 and 25 ℃ at index 1. ReferenceTemp holds the checked
        /// index rather than the temperature.
        /// </summary>
        private ObservableCollection<ReferenceTemp> _referenceTemps;
        public ObservableCollection<ReferenceTemp> ReferenceTemps
        {
            get { return _referenceTemps; }
            set { this._referenceTemps = value; OnPropertyChanged("ReferenceTemps"); }
        }
        /// <summary>
        /// The reference temperature entry that is checked now, tracked the same way as
        /// lastItemChecked.
        /// </summary>
        public ReferenceTemp ReferenceTempItemSelected;
        #endregion

        #region Exo go settings

        private HardwareType _deviceType;
        private string _serialNo;
        private string _firmWare;
        private string _instrumentID;
        private bool _isAutoShutOffEnabled;
        private string _shutOffTime;
        private string _exoDate;
        private string _exoTime;
        private bool _isGPSEnabled;
        /// <summary>
        /// The QC score fields hold icon names returned by Utils.Instance.GetQcScoreIcon. The
        /// constructor first sets them to SmartQCUnknown.png, and slots the device does not fill
        /// keep that icon.
        /// </summary>
        private string _qcScoreValue;
        /// <summary>
        /// Battery icon name and percentage text. For the Exo, a background task started in
        /// GetDeviceSettings fills them after the constructor has returned.
        /// </summary>
        private string batteryCapacity;
        private string batteryPercentage;
        private string _qcScoreValue2;
        private string _qcScoreValue3;
        private string _qcScoreValue4;


        /// <summary>
        /// Identifies the device for every controller Get and Set call. It is set once by the
        /// constructor and not replaced.
        /// </summary>
        private AddressDataParamListModel DeviceSettingInfo { get; set; }
        private ExoGoSettingsController ExoGoSettingsController { get; set; }
        /// <summary>
        /// Replaced by each load and each save with a fresh object from the controller, so edits
        /// live only in the bindable properties until a save copies them over.
        /// </summary>
        private ExoGoSettings ExogoSettings { get; set; }

        public HardwareType DeviceType
        {
            get => _deviceType;
            set
            {
                _deviceType = value;
                OnPropertyChanged(nameof(DeviceType));
            }
        }

        public string SerialNo
        {
            get => _serialNo;
            set
            {
                _serialNo = value;
                OnPropertyChanged(nameof(SerialNo));
            }
        }

        public string FirmWare
        {
            get => _firmWare;
            set
            {
                _firmWare = value;
                OnPropertyChanged(nameof(FirmWare));
            }
        }

        public string InstrumentID
        {
            get => _instrumentID;
            set
            {
                _instrumentID = value;
                OnPropertyChanged(nameof(InstrumentID));
            }
        }

        /// <summary>
        /// For the Exo, changing the switch rechecks the shut-off time, because an empty time is
        /// acceptable only while auto shut-off is off.
        /// </summary>
        public bool IsAutoShutOffEnabled
        {
            get => _isAutoShutOffEnabled;
            set
            {
                _isAutoShutOffEnabled = value;

                if (DeviceType == HardwareType.Exo)
                {
                    IsAutoShutOffValid(ShutOffTime);
                }
                OnPropertyChanged(nameof(IsAutoShutOffEnabled));
            }
        }

        /// <summary>
        /// This setter raises no change notification itself. IsAutoShutOffValid raises one only
        /// when it replaces the text with "15".
        /// </summary>
        public string ShutOffTime
        {
            get => _shutOffTime;
            set
            {
                _shutOffTime = value;
                if (DeviceType == HardwareType.Exo)
                {
                    IsAutoShutOffValid(ShutOffTime);
                }
            }
        }

        /// <summary>
        /// Sets IsDOFormValid from the shut-off text and the switch, so the Exo form shares the
        /// flag used by the DO form. Null or empty text is valid only while auto shut-off is off.
        /// Other text is parsed as an int. Negative values such as "-5" mark the form invalid, and
        /// any other value marks it valid.
        /// </summary>
        void IsAutoShutOffValid(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                if (!IsAutoShutOffEnabled)
                {
                    IsDOFormValid = true;
                    return;
                }
                else
                {
                    IsDOFormValid = false;
                    return;
                }
            }
            else
            {
                // The TryParse result is ignored. numVal is 0 when parsing fails, so text such as
                // "abc" is handled exactly like "0".
                int.TryParse(value, out int numVal);
                if (numVal >= 0)
                {
                    if (numVal == 0)
                    {
                        // A zero or unparseable time becomes 15 minutes. The assignment goes back
                        // through the setter, which checks "15" again and leaves the form valid,
                        // so the recursion ends after one step.
                        ShutOffTime = "15";
                        OnPropertyChanged(nameof(ShutOffTime));
                    }
                    IsDOFormValid = true;
                    return;
                }
                else
                {
                    IsDOFormValid = false;
                    return;
                }
            }
        }

        public string ExoDate
        {
            get => _exoDate;
            set
            {
                _exoDate = value;
                OnPropertyChanged(nameof(ExoDate));
            }
        }

        public string ExoTime
        {
            get => _exoTime;
            set
            {
                _exoTime = value;
                OnPropertyChanged(nameof(ExoTime));
            }
        }

        public bool IsGPSEnabled
        {
            get => _isGPSEnabled;
            set
            {
                _isGPSEnabled = value;
                OnPropertyChanged(nameof(IsGPSEnabled));
            }
        }

        public string QCScoreValue
        {
            get => _qcScoreValue;
            set
            {
                _qcScoreValue = value;
                OnPropertyChanged(nameof(QCScoreValue));
            }
        }

        public string QCScoreValue2
        {
            get => _qcScoreValue2;
            set
            {
                _qcScoreValue2 = value;
                OnPropertyChanged(nameof(QCScoreValue2));
            }
        }

        public string QCScoreValue3
        {
            get => _qcScoreValue3;
            set
            {
                _qcScoreValue3 = value;
                OnPropertyChanged(nameof(QCScoreValue3));
            }
        }

        public string QCScoreValue4
        {
            get => _qcScoreValue4;
            set
            {
                _qcScoreValue4 = value;
                OnPropertyChanged(nameof(QCScoreValue4));
            }
        }

        public string BatteryCapacity
        {
            get => batteryCapacity;
            set
            {
                batteryCapacity = value;
                OnPropertyChanged(nameof(BatteryCapacity));
            }
        }

        public string BatteryPercentage
        {
            get => batteryPercentage;
            set
            {
                batteryPercentage = value;
                OnPropertyChanged(nameof(BatteryPercentage));
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        /// <summary>
        /// The five layout flags start false. GetDeviceSettings sets the one for DeviceType to
        /// true, and nothing in this class sets any of them back to false.
        /// </summary>
        private bool _isExoGoLayoutVisible;
        public bool IsExoGoLayoutVisible
        {
            get => _isExoGoLayoutVisible;
            set
            {
                _isExoGoLayoutVisible = value;
                OnPropertyChanged(nameof(IsExoGoLayoutVisible));
            }
        }

        private bool _isSondeLayoutVisible;
        public bool IsSondeLayoutVisible
        {
            get => _isSondeLayoutVisible;
            set
            {
                _isSondeLayoutVisible = value;
                OnPropertyChanged(nameof(IsSondeLayoutVisible));
            }
        }

        private bool _isDepthSensorLayoutVisible;
        public bool IsDepthSensorLayoutVisible
        {
            get => _isDepthSensorLayoutVisible;
            set
            {
                _isDepthSensorLayoutVisible = value;
                OnPropertyChanged(nameof(IsDepthSensorLayoutVisible));
            }
        }

        private bool _isConductivitySensorLayoutVisible;
        public bool IsConductivitySensorLayoutVisible
        {
            get => _isConductivitySensorLayoutVisible;
            set
            {
                _isConductivitySensorLayoutVisible = value;
                OnPropertyChanged(nameof(IsConductivitySensorLayoutVisible));
            }
        }

        private bool _isDOSensorLayoutVisible;
        public bool IsDOSensorLayoutVisible
        {
            get => _isDOSensorLayoutVisible;
            set
            {
                _isDOSensorLayoutVisible = value;
                OnPropertyChanged(nameof(IsDOSensorLayoutVisible));
            }
        }


        /// <summary>
        /// Height of the mounting list at 60 per entry. With the two entries built in the
        /// constructor this is 120. The getter raises no change notification of its own.
        /// </summary>
        public int ListHeight
        {
            get => MountingTypes.Count * 60;
        }
        #endregion

        #region Depth Settings
        /// <summary>
        /// Latitude, offset and altitude pass between the depth sensor settings and the form
        /// unchanged. This class applies no range checks to them.
        /// </summary>
        private float _depthLatitude;
        public float DepthLatitude
        {
            get => _depthLatitude;
            set
            {
                _depthLatitude = value;
                OnPropertyChanged(nameof(DepthLatitude));
            }
        }

        private float _depthOffset;
        public float DepthOffset
        {
            get => _depthOffset;
            set
            {
                _depthOffset = value;
                OnPropertyChanged(nameof(DepthOffset));
            }
        }

        private float _depthAltitude;
        public float DepthAltitude
        {
            get => _depthAltitude;
            set
            {
                _depthAltitude = value;
                OnPropertyChanged(nameof(DepthAltitude));
            }
        }
        /// <summary>
        /// Index into MountingTypes, read from the depth sensor and written back on save. The
        /// constructor uses it directly as a list index, so it has to be 0 or 1.
        /// </summary>
        private short _mountingOption;
        public short MountingOption
        {
            get => _mountingOption;
            set
            {
                _mountingOption = value;
                OnPropertyChanged(nameof(MountingOption));
            }
        }
        /// <summary>
        /// Index into ReferenceTemps, not degrees. 0 stands for 20 ℃ and 1 for 25 ℃, and the
        /// conversion happens in GetDeviceSettings and in the save path.
        /// </summary>
        private short _referenceTemp;
        public short ReferenceTemp
        {
            get => _referenceTemp;
            set
            {
                this._referenceTemp = value;
                OnPropertyChanged(nameof(ReferenceTemp));
            }
        }
        /// <summary>
        /// The controller and settings pairs in each region follow the same pattern: the controller
        /// reads and writes, and the settings object carries the values between those calls.
        /// </summary>
        private DepthSensorSettingsController DepthSensorSettingsController { get; set; }
        private DepthSensorSettings DepthSensorSettings { get; set; }
        #endregion
        #region Conductivity Settings
        /// <summary>
        /// Loaded from the conductivity sensor for display. The save path does not copy the cell
        /// constant back; it keeps the controller's value.
        /// </summary>
        private float _cellConstant;
        public float CellConstant
        {
            get => _cellConstant;
            set
            {
                _cellConstant = value;
                OnPropertyChanged(nameof(CellConstant));
            }
        }

        private float _tdsConversion;
        public float TDSConversion
        {
            get => _tdsConversion;
            set
            {
                _tdsConversion = value;
                OnPropertyChanged(nameof(TDSConversion));
            }
        }

        private float _spCondTemp;
        public float SpCondTemp
        {
            get => _spCondTemp;
            set
            {
                _spCondTemp = value;
                OnPropertyChanged(nameof(SpCondTemp));
            }
        }

        private ConductivitySensorSettingsController ConductivitySensorSettingsController { get; set; }
        private ConductivitySensorSettings ConductivitySensorSettings { get; set; }
        #endregion
        #region Sonde settings
        /// <summary>
        /// SondeID is edited and saved as the sonde's InstrumentID. SondeDate and SondeTime use the
        /// same text formats as ExoDate and ExoTime.
        /// </summary>
        private string _sondeConfiguration;
        private string _sondeID;
        private string _sondeDate;
        private string _sondeTime;
        private string _sondeUsedSpace;
        /// <summary>
        /// Fraction from 0 to 1 for a progress bar, derived from the same rounded value shown in
        /// SondeUsedSpace.
        /// </summary>
        private double _sondeUsedProgressBar;

        public string SondeConfiguration
        {
            get => _sondeConfiguration;
            set
            {
                _sondeConfiguration = value;
                OnPropertyChanged(nameof(SondeConfiguration));
            }
        }

        public string SondeID
        {
            get => _sondeID;
            set
            {
                _sondeID = value;
                OnPropertyChanged(nameof(SondeID));
            }
        }

        public string SondeDate
        {
            get => _sondeDate;
            set
            {
                _sondeDate = value;
                OnPropertyChanged(nameof(SondeDate));
            }
        }

        public string SondeTime
        {
            get => _sondeTime;
            set
            {
                _sondeTime = value;
                OnPropertyChanged(nameof(SondeTime));
            }
        }

        public string SondeUsedSpace
        {
            get => _sondeUsedSpace;
            set
            {
                _sondeUsedSpace = value;
                OnPropertyChanged(nameof(SondeUsedSpace));
            }
        }

        public double SondeUsedProgressBar
        {
            get => _sondeUsedProgressBar;
            set
            {
                _sondeUsedProgressBar = value;
                OnPropertyChanged(nameof(SondeUsedProgressBar));
            }
        }

        private SondeSettingsController SondeSettingsController { get; set; }
        private SondeSettings SondeSettings { get; set; }
        #endregion
        #region Optical DO
        /// <summary>
        /// Port number, gain, cap serial number and last-update date are shown for the DO sensor.
        /// Only K1 to K7 and KC are written back on save.
        /// </summary>
        private string _portNumber;
        private string _k1;
        private string _k2;
        private string _k3;
        private string _k4;
        private string _k5;
        private string _k6;
        private string _k7;
        private string _kC;
        private string _dOGain;
        private string _dOCapSerialNo;
        private string _capSettingLastUpdated;

        /// <summary>
        /// Validity flag for the whole form, not just the optical DO section. The Exo shut-off
        /// check and the depth, conductivity and sonde loaders also set it.
        /// </summary>
        private bool _isDOFormValid;

        public string PortNumber
        {
            get => _portNumber;
            set
            {
                _portNumber = value;
                OnPropertyChanged(nameof(PortNumber));
            }
        }
        /// <summary>
        /// Each coefficient setter revalidates on every change for DOO and ODO devices. None of
        /// them raises a change notification of its own.
        /// </summary>
        public string K1
        {
            get => _k1;
            set
            {
                _k1 = value;
                if (DeviceType == HardwareType.DOO  || DeviceType == HardwareType.ODO)
                {
                    // Checks this coefficient's format, and checks that KC still matches the value
                    // computed from all seven coefficients.
                    IsK1ValueValid();
                }
            }
        }
        public string K2
        {
            get => _k2;
            set
            {
                _k2 = value;
                if (DeviceType == HardwareType.DOO || DeviceType == HardwareType.ODO)
                {
                    IsK2ValueValid();
                }
            }
        }
        public string K3
        {
            get => _k3;
            set
            {
                _k3 = value;
                if (DeviceType == HardwareType.DOO || DeviceType == HardwareType.ODO)
                {
                    IsK3ValueValid();
                }
            }
        }
        public string K4
        {
            get => _k4;
            set
            {
                _k4 = value;
                if (DeviceType == HardwareType.DOO || DeviceType == HardwareType.ODO)
                {
                    IsK4ValueValid();
                }
            }
        }
        public string K5
        {
            get => _k5;
            set
            {
                _k5 = value;
                if (DeviceType == HardwareType.DOO || DeviceType == HardwareType.ODO)
                {
                    IsK5ValueValid();
                }
            }
        }
        public string K6
        {
            get => _k6;
            set
            {
                _k6 = value;
                if (DeviceType == HardwareType.DOO || DeviceType == HardwareType.ODO)
                {
                    IsK6ValueValid();
                }
            }
        }
        public string K7
        {
            get => _k7;
            set
            {
                _k7 = value;
                if (DeviceType == HardwareType.DOO || DeviceType == HardwareType.ODO)
                {
                    IsK7ValueValid();
                }
            }
        }
        public string KC
        {
            get => _kC;
            set
            {
                _kC = value;
                if (DeviceType == HardwareType.DOO || DeviceType == HardwareType.ODO)
                {
                    // Setting KC reruns only the KC match, not the format checks of K1 to K7. The
                    // KC check sets IsDOFormValid directly.
                    IsKCValueValid(KC);
                }
            }
        }
        public string DOGain
        {
            get => _dOGain;
            set
            {
                _dOGain = value;
                OnPropertyChanged(nameof(DOGain));
            }
        }
        public string DOCapSerialNo
        {
            get => _dOCapSerialNo;
            set
            {
                _dOCapSerialNo = value;
                OnPropertyChanged(nameof(DOCapSerialNo));
            }
        }
        public string CapSettingLastUpdated
        {
            get => _capSettingLastUpdated;
            set
            {
                _capSettingLastUpdated = value;
                OnPropertyChanged(nameof(CapSettingLastUpdated));
            }
        }

        public bool IsDOFormValid
        {
            get => _isDOFormValid;
            set
            {
                _isDOFormValid = value;
                OnPropertyChanged(nameof(IsDOFormValid));
            }
        }
        private OpticalDOSensorSettingsController DOSettingsController { get; set; }
        private OpticalDOSensorSettings DOSettings { get; set; }
        #endregion

        #region buttons
        private ICommand _cancelButtonCommand;
        public ICommand CancelButtonCommand
        {
            get
            {
                // Created on first access and then reused, so every binding gets the same command
                // instance.
                return _cancelButtonCommand ?? (_cancelButtonCommand
                    = new Command(async () => await ExecuteCancelButtonCommandAsync()));
            }
        }

        /// <summary>
        /// Leaves the page without writing anything to the device.
        /// </summary>
        async Task ExecuteCancelButtonCommandAsync()
        {
            await PopAsync(true);
        }

        private ICommand _saveApplyButtonCommand;
        public ICommand SaveApplyButtonCommand
        {
            get
            {
                return _saveApplyButtonCommand ?? (_saveApplyButtonCommand
                    = new Command(async () => await ExecuteSaveApplyButtonCommandAsync()));
            }
        }

        /// <summary>
        /// Sets IsLoading for the whole save and does the device work on a thread pool task.
        /// IsLoading is cleared after that task completes, whether the write returned true or
        /// false. When the write returns false, nothing is shown and the page stays open with the
        /// edited values.
        /// </summary>
        async Task ExecuteSaveApplyButtonCommandAsync()
        {
            IsLoading = true;

            bool result = false;

            await Task.Run(async () =>
            {
                await Task.Delay(100);

                switch (DeviceType)
                {
                    case HardwareType.Exo:
                        {
                            // The settings are read again rather than reusing the copy from load.
                            // Fields this form does not edit, such as serial number and firmware,
                            // therefore go back as the controller returns them now.
                            ExogoSettings = ExoGoSettingsController.GetExoGoSettings(DeviceSettingInfo);
                            ExogoSettings.InstrumentID = InstrumentID;
                            ExogoSettings.AutoShutOffEnabled = IsAutoShutOffEnabled;

                            // A shut-off time that does not parse as an int leaves the minutes as
                            // the controller returned them.
                            if (int.TryParse(ShutOffTime, out int numVal))
                            {
                                ExogoSettings.AutoShutOffTimeInMinute = numVal;
                            }
                            ExogoSettings.GPSEnabled = IsGPSEnabled;
                            string dateTime = ExoDate + " " + ExoTime;
                            // The format has to match the one used in GetDeviceSettings:
                            // MM-dd-yyyy plus 12-hour hh:mm:ss with AM/PM under the invariant
                            // culture. For example, "03-07-2021 02:05:09 PM". Text in any other
                            // shape keeps the time read from the device.
                            if (DateTime.TryParseExact(dateTime, "MM-dd-yyyy hh:mm:ss tt", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime exoDateTime))
                            {
                                ExogoSettings.EXOCurrentTime = exoDateTime;
                            }
                            result = await ExoGoSettingsController.SetExoGoSettings(ExogoSettings, DeviceSettingInfo);
                            if (result)
                            {
                                // Keeps the app-wide adapter instrument ID in step with the ID
                                // just written to the Exo.
                                ApplicationState.Instance.SetAdapterInstrumentId(ExogoSettings.InstrumentID);
                                await PushPageToMasterDetailAsync(new DeviceSettingListPage());
                                UIMessageController.DisplayCustomAlert("Device setting saved.");
                            }
                        }
                        break;

                    case HardwareType.Depth_Std:
                    case HardwareType.Depth_400:
                    case HardwareType.Depth_200:
                    case HardwareType.Depth_100:
                        {
                            // Only the mounting option, latitude, offset and altitude come from
                            // the form. Every other depth setting keeps the value the controller
                            // returned.
                            DepthSensorSettings = DepthSensorSettingsController.GetDepthSensorSettings(DeviceSettingInfo);
                            DepthSensorSettings.MountingOption = MountingOption;
                            DepthSensorSettings.Latitude = DepthLatitude;
                            DepthSensorSettings.Offset = DepthOffset;
                            DepthSensorSettings.Altitude = DepthAltitude;

                            result = await DepthSensorSettingsController.SetDepthSensorSettings(DepthSensorSettings, DeviceSettingInfo);
                            if (result)
                            {
                                await PushPageToMasterDetailAsync(new DeviceSettingListPage());
                                UIMessageController.DisplayCustomAlert("Device setting saved.");
                            }
                        }
                        break;

                    case HardwareType.Conductivity_CT:
                    case HardwareType.Conductivity_CTAODepth:
                    case HardwareType.Conductivity_ODO:
                    case HardwareType.Conductivity_Wiped:
                        {
                            ConductivitySensorSettings = ConductivitySensorSettingsController.GetConductivitySensorSettings(DeviceSettingInfo);

                            // Turns the checked list index back into degrees. Index 1 saves 25,
                            // and any other index, normally 0, saves 20.
                            if (ReferenceTemp == 1)
                            {
                                ConductivitySensorSettings.ReferenceTemperature = 25;
                            }
                            else
                            {
                                ConductivitySensorSettings.ReferenceTemperature = 20;
                            }
                            // The TDS factor and the temperature coefficient are copied from the
                            // form. Together with the reference temperature, these are the only
                            // conductivity values this save changes.
                            ConductivitySensorSettings.TDSConversionFactor = TDSConversion;
                            ConductivitySensorSettings.SpCondTempCo = SpCondTemp;

                            result = await ConductivitySensorSettingsController.SetConductivitySensorSettings(ConductivitySensorSettings, DeviceSettingInfo);
                            if (result)
                            {
                                await PushPageToMasterDetailAsync(new DeviceSettingListPage());
                                UIMessageController.DisplayCustomAlert("Device setting saved.");
                            }
                        }
                        break;
                    case HardwareType.Sonde1:
                    case HardwareType.Sonde2:
                    case HardwareType.Sonde3:
                    case HardwareType.Sonde4:
                        {
                            SondeSettings = SondeSettingsController.GetSondeSettings(DeviceSettingInfo);
                            // The edited SondeID becomes the sonde's instrument ID. On success,
                            // ApplicationState receives the same value.
                            SondeSettings.InstrumentID = SondeID;
                            string dateTime = SondeDate + " " + SondeTime;
                            // Same round-trip format as ExoDate/ExoTime. A reformatted date or
                            // time keeps the time read from the device.
                            if (DateTime.TryParseExact(dateTime, "MM-dd-yyyy hh:mm:ss tt", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime sondeDateTime))
                            {
                                SondeSettings.SondeDateTime = sondeDateTime;
                            }

                            result = await SondeSettingsController.SetSondeSettings(SondeSettings, DeviceSettingInfo);
                            if (result)
                            {
                                ApplicationState.Instance.SetSondeInstrumentId(SondeSettings.InstrumentID);
                                await PushPageToMasterDetailAsync(new DeviceSettingListPage());
                                UIMessageController.DisplayCustomAlert("Device setting saved.");
                            }
                        }
                        break;
                    case HardwareType.DOO:
                    case HardwareType.ODO:
                        {

                            // The coefficients are copied as the text entered, after the
                            // controller has re-read the DO settings.
                            DOSettings = DOSettingsController.GetODOSensorSettings(DeviceSettingInfo);
                            DOSettings.K1 = K1;
                            DOSettings.K2 = K2;
                            DOSettings.K3 = K3;
                            DOSettings.K4 = K4;
                            DOSettings.K5 = K5;
                            DOSettings.K6 = K6;
                            DOSettings.K7 = K7;
                            DOSettings.KC = KC;

                            result = await DOSettingsController.SetODOSensorSettings(DOSettings, DeviceSettingInfo);

                            if (result)
                            {
                                await PushPageToMasterDetailAsync(new DeviceSettingListPage());
                                UIMessageController.DisplayCustomAlert("Device setting saved.");
                            }
                        }
                        break;
                    // Other hardware types save nothing. result stays false, so no navigation or
                    // alert follows.
                    default:
                        {
                            break;
                        }
                }
            });

           

            IsLoading = false;
        }
        #endregion


        /// <summary>
        /// deviceSettingInfo identifies the device for every controller call, and deviceType
        /// selects which family is loaded and shown.
        /// </summary>
        public DeviceDetailViewModel(AddressDataParamListModel deviceSettingInfo, HardwareType deviceType)
        {
            _qcScoreValue = "SmartQCUnknown.png";
            _qcScoreValue2 = "SmartQCUnknown.png";
            _qcScoreValue3 = "SmartQCUnknown.png";
            _qcScoreValue4 = "SmartQCUnknown.png";

            DeviceSettingInfo = deviceSettingInfo;
            // DeviceType has to be set before any K or shut-off property is assigned, because
            // their setters validate only for the matching type.
            DeviceType = deviceType;

            MountingTypes = new ObservableCollection<MountingType>()
                        {
                            new MountingType(){Name = "Moving"},
                            new MountingType(){Name = "Fixed"}
                        };

            ReferenceTemps = new ObservableCollection<ReferenceTemp>()
                        {
                            new ReferenceTemp(){Name="20 ℃" },
                            new ReferenceTemp(){Name="25 ℃" }
                        };

            // Every controller and settings object is created before GetDeviceSettings runs,
            // because GetDeviceSettings calls the controller for the selected family.
            ExoGoSettingsController = new ExoGoSettingsController();
            ExogoSettings = new ExoGoSettings();

            DepthSensorSettingsController = new DepthSensorSettingsController();
            DepthSensorSettings = new DepthSensorSettings();

            ConductivitySensorSettingsController = new ConductivitySensorSettingsController();
            ConductivitySensorSettings = new ConductivitySensorSettings();

            SondeSettingsController = new SondeSettingsController();
            SondeSettings = new SondeSettings();

            DOSettingsController = new OpticalDOSensorSettingsController();
            DOSettings = new OpticalDOSensorSettings();

            // Runs synchronously apart from the Exo battery read. MountingOption and ReferenceTemp
            // therefore hold device values before the list entries below are marked.
            GetDeviceSettings();

            // Each entry reports its own selection through this event, and OnMountingItemSelected
            // turns that into MountingOption.
            foreach (var mountType in MountingTypes)
            {
                mountType.OnMountingItemSelected += OnMountingItemSelected;
            }

            if (MountingTypes.Count > 0)
            {
                // MountingOption is used directly as the index. For devices other than depth
                // sensors it stays 0, so Moving is marked.
                lastItemChecked = MountingTypes[MountingOption];
                lastItemChecked.IsSelected = true;
            }

            foreach (var refTemp in ReferenceTemps)
            {
                refTemp.OnReferenceTempItemSelected += OnReferenceTempItemSelected;
            }

            if (ReferenceTemps.Count > 0)
            {
                // ReferenceTemp works the same way. It is 0, which marks 20 ℃, unless a
                // conductivity sensor reported 25.
                ReferenceTempItemSelected = ReferenceTemps[ReferenceTemp];
                ReferenceTempItemSelected.IsSelected = true;
            }
        }

        /// <summary>
        /// Shared by both selection handlers. While either handler runs, a nested call to either
        /// one returns at once without changing anything.
        /// </summary>
        bool isProcessingOnItemSelected = false;
        /// <summary>
        /// Keeps the mounting list single-choice: it unchecks the previous entry, makes sure the
        /// sender is checked and stores the sender's index. For example, picking Fixed while Moving
        /// is checked unchecks Moving and sets MountingOption to 1. A sender that arrives unchecked
        /// is checked again, so unchecking the current entry does not leave the list empty.
        /// </summary>
        public void OnMountingItemSelected(object sender, EventArgs args)
        {
            if (isProcessingOnItemSelected)
            {
                return;
            }

            isProcessingOnItemSelected = true;

            // The sender has to be a MountingType, or the cast throws.
            MountingType mountType = (MountingType)sender;

            if (lastItemChecked != null && lastItemChecked != mountType
                && lastItemChecked.IsSelected == true)
            {
                lastItemChecked.IsSelected = false;
            }

            if (!mountType.IsSelected)
            {
                mountType.IsSelected = true;
            }

            lastItemChecked = mountType;

            // IndexOf returns 0 or 1 here, so the conversion to short cannot overflow.
            MountingOption = Convert.ToInt16(MountingTypes.IndexOf(lastItemChecked));
            isProcessingOnItemSelected = false;
        }

        /// <summary>
        /// Mirrors OnMountingItemSelected for the reference temperature list and stores the checked
        /// index, not the degrees. Picking 25 ℃ sets ReferenceTemp to 1.
        /// </summary>
        public void OnReferenceTempItemSelected(object sender, EventArgs args)
        {
            if (isProcessingOnItemSelected)
            {
                return;
            }

            isProcessingOnItemSelected = true;

            ReferenceTemp refTempSelected = (ReferenceTemp)sender;

            if (ReferenceTempItemSelected != null && ReferenceTempItemSelected != refTempSelected
                && ReferenceTempItemSelected.IsSelected == true)
            {
                ReferenceTempItemSelected.IsSelected = false;
            }

            if (!refTempSelected.IsSelected)
            {
                refTempSelected.IsSelected = true;
            }

            ReferenceTempItemSelected = refTempSelected;
            ReferenceTemp = Convert.ToInt16(ReferenceTemps.IndexOf(ReferenceTempItemSelected));
            isProcessingOnItemSelected = false;
        }

        /// <summary>
        /// Reads the current settings for DeviceType once, through the controller for that family,
        /// and copies them into display properties. The depth, conductivity and sonde branches set
        /// IsDOFormValid to true directly. The Exo and DO branches leave the flag to the setters
        /// they call.
        /// </summary>
        void GetDeviceSettings()
        {
            switch(DeviceType)
            {
                case HardwareType.Exo:
                    IsExoGoLayoutVisible = true;
                    ExogoSettings = ExoGoSettingsController.GetExoGoSettings(DeviceSettingInfo);
                    Title = BralevoResources.ID_SENSOR_EXOGO;
                    // SerialNo and FirmWare hold ready-made display text, for example " (Serial
                    // No. 12345)" and "Firmware 1.2".
                    SerialNo = " (Serial No. " + ExogoSettings.SerialNumber + ")";
                    FirmWare  = "Firmware " + ExogoSettings.FirmwareVersion;


                    InstrumentID = ExogoSettings.InstrumentID;

                    // Split into date and time text in the same formats the save path parses.
                    // Values the user leaves unchanged therefore parse back to the same time on
                    // save.
                    ExoDate = ExogoSettings.EXOCurrentTime.ToString("MM-dd-yyyy", CultureInfo.InvariantCulture);
                    ExoTime = ExogoSettings.EXOCurrentTime.ToString("hh:mm:ss tt", CultureInfo.InvariantCulture);

                    IsGPSEnabled = ExogoSettings.GPSEnabled;
                    // The switch is assigned before the time, so its validation first sees a null
                    // ShutOffTime. The ShutOffTime assignment right after decides IsDOFormValid. A
                    // device that reports 0 minutes shows 15.
                    IsAutoShutOffEnabled = ExogoSettings.AutoShutOffEnabled;
                    ShutOffTime = ExogoSettings.AutoShutOffTimeInMinute.ToString();
                    QCScoreValue = Utils.Instance.GetQcScoreIcon(ExogoSettings.BarometerSmartQCScore);

                    // Not awaited, so the constructor returns first and the battery icon and
                    // percentage appear when the read finishes. A reply that does not parse as a
                    // float passes 0 to GetBatteryIcon.
                    Task.Run(async () =>
                    {
                        string batteryCapacity = await ExoInformation.Instance.GetBatteryCapacity();
                        BatteryPercentage = batteryCapacity + "%";
                        float.TryParse(batteryCapacity, out float batteryCapacityValue);
                        BatteryCapacity = Utils.Instance.GetBatteryIcon(batteryCapacityValue);
                    });
                    break;
                case HardwareType.Depth_Std:
                case HardwareType.Depth_400:
                case HardwareType.Depth_200:
                case HardwareType.Depth_100:
                    IsDepthSensorLayoutVisible = true;
                    IsDOFormValid = true;
                    DepthSensorSettings = DepthSensorSettingsController.GetDepthSensorSettings(DeviceSettingInfo);
                    Title = BralevoResources.ID_SENSOR_DEPTH;
                    SerialNo = " (Serial No. " + DepthSensorSettings.SerialNumber + ")";
                    FirmWare = "Firmware " + DepthSensorSettings.FirmwareVersion;

                    QCScoreValue = Utils.Instance.GetQcScoreIcon(DepthSensorSettings.DepthSmartQCScore);
                    MountingOption = DepthSensorSettings.MountingOption;
                    DepthLatitude = DepthSensorSettings.Latitude;
                    DepthOffset = DepthSensorSettings.Offset;
                    DepthAltitude = DepthSensorSettings.Altitude;

                    break;
                case HardwareType.Conductivity_CT:
                case HardwareType.Conductivity_CTAODepth:
                case HardwareType.Conductivity_ODO:
                case HardwareType.Conductivity_Wiped:

                    IsConductivitySensorLayoutVisible = true;
                    IsDOFormValid = true;
                    ConductivitySensorSettings = ConductivitySensorSettingsController.GetConductivitySensorSettings(DeviceSettingInfo);
                    // The title depends on the sensor type the settings report, not on the
                    // DeviceType passed in.
                    if (ConductivitySensorSettings.SensorType == HardwareType.Conductivity_Wiped)
                    {
                        Title = BralevoResources.ID_SENSOR_WIPED_COND_DEVICE_SETTING;
                    }
                    else
                    {
                        Title = BralevoResources.ID_SENSOR_CONDUCTIVITY;
                    }
                    
                    SerialNo = " (Serial No. " + ConductivitySensorSettings.SerialNumber + ")";
                    FirmWare = "Firmware " + ConductivitySensorSettings.FirmwareVersion;

                    QCScoreValue = Utils.Instance.GetQcScoreIcon(ConductivitySensorSettings.CondSmartQCScore);
                    QCScoreValue2 = Utils.Instance.GetQcScoreIcon(ConductivitySensorSettings.SpCondSmartQCScore);
                    QCScoreValue3 = Utils.Instance.GetQcScoreIcon(ConductivitySensorSettings.nLFCondSmartQCScore);
                    QCScoreValue4 = Utils.Instance.GetQcScoreIcon(ConductivitySensorSettings.SalinitySmartQCScore);

                    // Any reported temperature other than 25, not only 20, checks the 20 ℃ entry.
                    if (ConductivitySensorSettings.ReferenceTemperature == 25)
                    {
                        ReferenceTemp = 1;
                    }
                    else
                    {
                        ReferenceTemp = 0;
                    }

                    CellConstant = ConductivitySensorSettings.CellConstant;
                    TDSConversion = ConductivitySensorSettings.TDSConversionFactor;
                    SpCondTemp = ConductivitySensorSettings.SpCondTempCo;

                    break;
                case HardwareType.Sonde1:
                case HardwareType.Sonde2:
                case HardwareType.Sonde3:
                case HardwareType.Sonde4:
                    IsSondeLayoutVisible = true;
                    IsDOFormValid = true;

                    SondeSettings = SondeSettingsController.GetSondeSettings(DeviceSettingInfo);
                    Title = BralevoResources.ID_SENSOR_SONDE;
                    SerialNo = " (Serial No. " + SondeSettings.SerialNumber + ")";
                    FirmWare = "Firmware " + SondeSettings.FirmwareVersion;

                    // Uses the same icon rule as the Exo battery, but the percentage comes from
                    // the sonde settings instead of a separate call.
                    BatteryPercentage = SondeSettings.RemainingBatteryPercentage + "%";
                    float.TryParse(SondeSettings.RemainingBatteryPercentage, out float batteryVal);
                    BatteryCapacity = Utils.Instance.GetBatteryIcon(batteryVal);

                    // Only Sonde2 and Sonde3 get their own label. Sonde1, Sonde4 and any other
                    // type show EXO1.
                    if (SondeSettings.SondeType == HardwareType.Sonde3)
                    {
                        SondeConfiguration = "EXO3";
                    }
                    else if (SondeSettings.SondeType == HardwareType.Sonde2)
                    {
                        SondeConfiguration = "EXO2";
                    }
                    else
                    {
                        SondeConfiguration = "EXO1";
                    }

                    SondeID = SondeSettings.InstrumentID;
                    
                    SondeDate = SondeSettings.SondeDateTime.ToString("MM-dd-yyyy", CultureInfo.InvariantCulture);
                    SondeTime = SondeSettings.SondeDateTime.ToString("hh:mm:ss tt", CultureInfo.InvariantCulture);

                    // Used space is 100 minus the remaining memory, rounded to two places. For
                    // example, 37.456 remaining gives 62.54, which shows as "62.54%" and sets the
                    // progress bar to 0.6254.
                    double usedStorage = Math.Round((100 - SondeSettings.RemainingMemoryPercentage), 2);
                    SondeUsedSpace = $"{usedStorage}%";
                    SondeUsedProgressBar = usedStorage / 100;

                    break;
                case HardwareType.DOO:
                case HardwareType.ODO:
                    IsDOSensorLayoutVisible = true;
                    DOSettings = DOSettingsController.GetODOSensorSettings(DeviceSettingInfo);
                    Title = BralevoResources.ID_SENSOR_OPTICAL_DO;
                    SerialNo = " (Serial No. " + DOSettings.SerialNumber + ")";
                    FirmWare = "Firmware " + DOSettings.FirmwareVersion;

                    PortNumber = DOSettings.PortNumber;
                    
                    QCScoreValue = Utils.Instance.GetQcScoreIcon(DOSettings.DOLocalSmartQCScore);
                    QCScoreValue2 = Utils.Instance.GetQcScoreIcon(DOSettings.DOMgLSmartQCScore);
                    QCScoreValue3 = Utils.Instance.GetQcScoreIcon(DOSettings.DOSatSmartQCScore);

                    // The K values are assigned before KC, so while KC is still unset each K check
                    // fails its KC comparison. The KC assignment comes last, and its match alone
                    // decides the final IsDOFormValid after loading.
                    K1 = DOSettings.K1;
                    K2 = DOSettings.K2;
                    K3 = DOSettings.K3;
                    K4 = DOSettings.K4;
                    K5 = DOSettings.K5;
                    K6 = DOSettings.K6;
                    K7 = DOSettings.K7;
                    KC = DOSettings.KC;

                    DOGain = DOSettings.DOGain;
                    DOCapSerialNo = DOSettings.DOCapSerialNumber;
                    CapSettingLastUpdated = DOSettings.CapSettingsLastUpdated.ToString("MM-dd-yyyy");
                    break;
                default:
                    break;
            }
        }

        async Task LoadExoBattery()
        {
            string batteryCapacity = await ExoInformation.Instance.GetBatteryCapacity();
            BatteryPercentage = batteryCapacity + "%";
            float.TryParse(batteryCapacity, out float batteryCapacityValue);
            BatteryCapacity = Utils.Instance.GetBatteryIcon(batteryCapacityValue);
        }

        /// <summary>
        /// Each of these seven helpers checks one coefficient's format plus the KC match and writes
        /// the combined result to IsDOFormValid. A change to K1 does not recheck the format of K2
        /// to K7.
        /// </summary>
        void IsK1ValueValid()
        {
            if (IsKValueValid(K1) && IsKCValueValid(KC))
            {
                IsDOFormValid = true;
                return;
            }
            IsDOFormValid = false;
        }

        void IsK2ValueValid()
        {
            if (IsKValueValid(K2) && IsKCValueValid(KC))
            {
                IsDOFormValid = true;
                return;
            }
            IsDOFormValid = false;
        }

        void IsK3ValueValid()
        {
            if (IsKValueValid(K3) && IsKCValueValid(KC))
            {
                IsDOFormValid = true;
                return;
            }
            IsDOFormValid = false;
        }

        void IsK4ValueValid()
        {
            if (IsKValueValid(K4) && IsKCValueValid(KC))
            {
                IsDOFormValid = true;
                return;
            }
            IsDOFormValid = false;
        }

        void IsK5ValueValid()
        {
            if (IsKValueValid(K5) && IsKCValueValid(KC))
            {
                IsDOFormValid = true;
                return;
            }
            IsDOFormValid = false;
        }

        void IsK6ValueValid()
        {
            if (IsKValueValid(K6) && IsKCValueValid(KC))
            {
                IsDOFormValid = true;
                return;
            }
            IsDOFormValid = false;
        }

        void IsK7ValueValid()
        {
            if (IsKValueValid(K7) && IsKCValueValid(KC))
            {
                IsDOFormValid = true;
                return;
            }
            IsDOFormValid = false;
        }

        /// <summary>
        /// A valid coefficient is exactly eight hexadecimal digits in either case. "0A1b2C3d"
        /// passes, while "0A1B2C3", "0A1B2C3D9" and null or empty text fail. \A and \z anchor the
        /// whole string, so a trailing newline also fails.
        /// </summary>
        bool IsKValueValid(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            else
            {
                Regex regex = new Regex(@"\A[0-9a-fA-F]{8}\z");

                Match mt = regex.Match(value);
                if (mt.Success)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Compares KC with the value DOSettingsController computes from the current K1 to K7, and
        /// writes the outcome to IsDOFormValid as well as returning it. The expected value is
        /// computed before the empty checks, so the controller is called even when KC is empty. An
        /// empty KC and an empty computed value both count as a mismatch.
        /// </summary>
        bool IsKCValueValid(string value)
        {
            string calKCVal = DOSettingsController.CalculateKCValue(K1, K2, K3, K4, K5, K6, K7);
            if (string.IsNullOrEmpty(value))
            {
                IsDOFormValid = false;
                return false;
            }
            if (string.IsNullOrEmpty(calKCVal))
            {
                IsDOFormValid = false;
                return false;
            }

            // string.Equals compares ordinally, so a KC that differs from the computed value only
            // in letter case fails the match.
            if (calKCVal.Equals(value))
            {
                IsDOFormValid = true;
                return true;
            }
            IsDOFormValid = false;
            return false;
        }
    }
}
