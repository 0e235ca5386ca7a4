/*
 * Turns a device or a bare hardware type into a display name for a binding. For a device detail,
 * the converter switches on its DeviceType: most types map to a resource key that TranslateHelper
 * resolves, and the rest fall back to the device's own Name. For a HardwareType value, it reads
 * BralevoResources properties for a few types and otherwise returns the enum value unchanged.
 * Anything else, including null, gives an empty string, and ConvertBack always throws.
 */
using System;
using System.Globalization;
using VelvoLio.CalibrationInterface;
using VelvoLio.Localization;
using VelvoLio.Localization.Resx;
using VelvoLio.Models.Domain.Common;
using Xamarin.Forms;

namespace VelvoLio.Shared.Converters
{
    public class SensorTypeToNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The device-detail case is tested first, and each of its cases passes a resource key
            // string to LocalizedString instead of reading a resource property.
            if (value is IDeviceDetail deviceDetail)
            {
                switch (deviceDetail.DeviceType)
                {
                    case HardwareType.PHORPISE:
                        return LocalizedString("ID_SENSOR_PH_ORP");
                    case HardwareType.PH:
                        return LocalizedString("ID_SENSOR_PH");
                    case HardwareType.NH4_ISE:
                        return LocalizedString("ID_SENSOR_AMMONIUM");
                    case HardwareType.NO3_ISE:
                        return LocalizedString("ID_SENSOR_NITRATE");
                    case HardwareType.ChloridePro:
                        return LocalizedString("ID_SENSOR_CHLORIDE");
                    case HardwareType.OptiCalDO:
                        return LocalizedString("ID_SENSOR_OPTICAL_DO");
                    case HardwareType.COND:
                        return LocalizedString("ID_SENSOR_CONDUCTIVITY");
                    case HardwareType.WipedCOND:
                        return LocalizedString("ID_SENSOR_WIPED_CONDUCTIVITY");
                    case HardwareType.CondMPlusTrubidity:
                        return LocalizedString("ID_SENSOR_TURBIDITY");
                    case HardwareType.TALPCON:
                        return LocalizedString("ID_SENSOR_TAL_PC");
                    case HardwareType.TALPEON:
                        return LocalizedString("ID_SENSOR_TAL_PE");
                    // All four of these hardware types share the one depth name.
                    case HardwareType.W_100:
                    case HardwareType.W_16:
                    case HardwareType.W_23:
                    case HardwareType.W_130_Ft:
                        return LocalizedString("ID_SENSOR_DEPTH");
                    case HardwareType.Octo_Sensor:
                        return LocalizedString("ID_SENSOR_WIPER");
                    case HardwareType.Cond_PLUS_FDOM:
                        return LocalizedString("ID_SENSOR_FDOM");
                    case HardwareType.EXOSONDE:
                        return LocalizedString("ID_SENSOR_EXOGO");
                    default:
                        // Types with no case here, such as TU or EXO_ONE, show the device's own
                        // Name rather than a translated string.
                        return deviceDetail.Name;
                }
            }

            // A bare enum value covers a different set of types from the device-detail switch and
            // reads BralevoResources properties directly.
            if (value is HardwareType sensorType)
            {
                // return based on enum values
                switch (sensorType)
                {
                    // All four EXO types share the sonde name, which the device-detail switch
                    // never returns.
                    case HardwareType.EXO_ONE:
                    case HardwareType.EXO_TWO:
                    case HardwareType.EXO_THREE:
                    case HardwareType.EXO_12:
                        return BralevoResources.ID_SENSOR_SONDE;
                    case HardwareType.W_100:
                    case HardwareType.W_16:
                    case HardwareType.W_23:
                    case HardwareType.W_130_Ft:
                        return BralevoResources.ID_SENSOR_DEPTH;
                    case HardwareType.COND:
                        return BralevoResources.ID_SENSOR_CONDUCTIVITY;
                    case HardwareType.WipedCOND:
                        return BralevoResources.ID_SENSOR_WIPED_CONDUCTIVITY;
                    case HardwareType.OptiCalDO:
                        return BralevoResources.ID_SENSOR_OPTICAL_DO;
                    case HardwareType.PH:
                    case HardwareType.PHORPISE:
                    case HardwareType.TU:
                    case HardwareType.TALPCON:
                    case HardwareType.TALPEON:
                        // These types return the HardwareType itself, the same as the default
                        // case, so the caller gets an enum rather than a localized string.
                        return value;
                    case HardwareType.EXOSONDE:
                        return BralevoResources.ID_SENSOR_EXOGO;
                    default:
                        return value;
                }
            }

            // Null, or a value of any other type, ends here.
            return string.Empty;
        }

        /// <summary>
        /// Converts the value back.
        /// </summary>
        /// <returns>The back.</returns>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Resolves a resource key through the TranslateHelper singleton.
        /// </summary>
        private string LocalizedString(string key) => TranslateHelper.Instance.GetLocalizedString(key);
    }
}
