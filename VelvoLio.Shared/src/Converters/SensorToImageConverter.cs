using System;
using System.Collections.Generic;
using System.Globalization;
using VelvoLio.Models.Domain.Common;
using Xamarin.Forms;

namespace VelvoLio.Shared.Converters
{
    /// <summary>
    /// Sensor to image converter.
    /// </summary>
    public class SensorToImageConverter : IValueConverter
    {
        /// <summary>
        /// The sensor image.
        /// </summary>
        private Dictionary<HardwareType, string> sensorToImage;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:VelvoLio.Shared.Converters.SensorToImageConverter"/> class.
        /// </summary>
        public SensorToImageConverter()
        {
            InitialiseSensorImageValues();
        }


        /// <summary>
        /// Initialises the sensor image values.
        /// </summary>
        private void InitialiseSensorImageValues()
        {
            sensorToImage = new Dictionary<HardwareType, string>()
            {
                {HardwareType.NH4_ISE, "amonium_nitrate"},
                {HardwareType.PH, "ph"},
                {HardwareType.PHORPISE, "ph_orp"},
                {HardwareType.W_100, "depth"},
                {HardwareType.W_16, "depth"},
                {HardwareType.W_23, "depth"},
                {HardwareType.W_130_Ft , "depth"},
                {HardwareType.Octo_Sensor , "wiper_sensor"},
                {HardwareType.CondMPlusTrubidity, "turbidity"},
                {HardwareType.Cond_PLUS_PAR, "par"},
                {HardwareType.Cond_PLUS_FDOM, "fdom"},
                {HardwareType.ChloridePro, "chloride" },
            };
        }

        /// <summary>
        /// Converts the value.
        /// </summary>
        /// <returns>The value.</returns>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is HardwareType)
            {
                var sensorType = (HardwareType)value;
                // Several depth types share the "depth" image; any type not in the map falls back
                // to a generic image name.
                if (sensorToImage.ContainsKey(sensorType))
                {
                    return sensorToImage[sensorType];
                }
                else
                {
                    return "view_data_mgmt";
                }
            }
            // Anything that is not a hardware type gets an empty image name.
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
    }
}
