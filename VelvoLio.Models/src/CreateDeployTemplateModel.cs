/*
 * Describes a saved deployment template stored as a SQLite row with an auto-increment ID. It holds
 * the logging, averaging, wipe, burst and adaptive logging settings, mostly as text fields.
 */
using VelvoLio.Interface;
using MvvmHelpers;
using SQLite;

namespace VelvoLio.Models
{
    public class CreateDeployTemplateModel : ObservableObject, IBusinessEntity
    {
        bool _isSelected;

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string TemplateCreatedDate { get; set; }
        public string TemplateName { get; set; }
        public string FileNamePrefix { get; set; }
        public string SiteName { get; set; }
        public string UserName { get; set; }
        public string TemplateDesc { get; set; }
        public string LoggingMode { get; set; }
        /// <summary>
        /// The time fields start out holding their format pattern text (HH:MM:SS.SSS or MM:SS)
        /// rather than a time value, so code reading them must allow for the unset pattern.
        /// </summary>
        public string LoggingIntervalTime { get; set; } = "HH:MM:SS.SSS";
        public int SamplesWipe { get; set; }
        public string WideAverageMode { get; set; }
        public string AdditionalAverageTime { get; set; } = "MM:SS";
        public string BurstModeTime { get; set; } = "MM:SS";
        /// <summary>
        /// Changes raise a notification through SetProperty so that bound views update. This
        /// property is also stored as a column, because it has both a getter and a setter and no
        /// Ignore attribute.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                SetProperty(ref _isSelected, value);
            }
        }

        // Adaptive logging settings
        public bool IsAdaptiveLoggingEnabled { get; set; }
        public string AdaptiveLoggingMode1 { get; set; }
        public string AdaptiveLoggingMode2 { get; set; }
        public string AdaptiveLoggingParameterCode1 { get; set; }
        public string AdaptiveLoggingParameterCode2 { get; set; }
        public string AdaptiveLoggingThreshold1 { get; set; }
        public string AdaptiveLoggingThreshold2 { get; set; }
        /// <summary>
        /// Like the other time fields, these two hold the pattern text until a real value is set.
        /// </summary>
        public string AdaptiveLoggingInterval { get; set; } = "HH:MM:SS.SSS";
        public string AdaptiveLoggingDuration { get; set; } = "HH:MM:SS.SSS";
    }
}
