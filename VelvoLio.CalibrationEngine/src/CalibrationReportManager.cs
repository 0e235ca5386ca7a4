using System;
using System.Linq;
using VelvoLio.CalibrationInterface;
using VelvoLio.Interfaces;
using Xamarin.Forms;

namespace VelvoLio.CalibrationEngine
{
    /// <summary>
    /// Saves a calibration record as a text file through the platform's IExport service, one
    /// "name : value" line for each public property of the record.
    /// </summary>
    public class CalibrationReportManager
    {
        /// <summary>
        /// False when the file could not be written.
        /// </summary>
        public bool SaveCalibrationRecord(ICalibrationRecord calibrationRecord)
        {
            try
            {
                // Each entry carries its own line break, as the calibration record files do.
                var lines = calibrationRecord.GetType().GetProperties()
                    .Select(property => "  " + property.Name + " : " + property.GetValue(calibrationRecord) + Environment.NewLine)
                    .ToList();
                lines.Insert(0, "Calibration Record" + Environment.NewLine);
                DependencyService.Get<IExport>().WriteCalibrationRecord(lines, "CalibrationRecord_" + DateTime.Now.ToString("HH:mm:ss") + ".txt");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
