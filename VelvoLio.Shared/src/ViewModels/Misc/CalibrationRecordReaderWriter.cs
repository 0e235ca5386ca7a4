/*
 * Formats a CalibrationRecord as a plain-text report, one string per line with its own trailing
 * newline. It passes the lines to the platform IExport implementation that Xamarin.Forms
 * DependencyService resolves, which writes them to a file. Header and general fields come first,
 * then each calibration point, then the free-text notes.
 */
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using VelvoLio.Interfaces;
using VelvoLio.Models;

namespace VelvoLio.Shared.ViewModels.Misc
{
    public class CalibrationRecordReaderWriter
    {
        public void Write(CalibrationRecord calibrationRecord)
        {
            // A null record writes nothing. Notes must be non-null, since it is enumerated without
            // a check.
            if (calibrationRecord == null) return;

            var lineList = new List<string>();

            lineList.Add("Calibration Record" + System.Environment.NewLine);

            lineList.Add("  Sensor Type           : " + calibrationRecord.SensorType + System.Environment.NewLine);

            // Years before 1971 print as <Unknown>, which covers an unset DateTime (year 1).
            if (calibrationRecord.LastCalibrationTime.Year < 1971)
            {
                lineList.Add("  Last Calibration Time : <Unknown> " + System.Environment.NewLine);
            }
            else
            {
                lineList.Add("  Last Calibration Time : " + calibrationRecord.LastCalibrationTime.ToString() + System.Environment.NewLine);
            }

            lineList.Add("  Calibraion Start Time : " + calibrationRecord.CalibrationStartTime.ToString() + System.Environment.NewLine);

            lineList.Add("  Calibration End Time  : " + calibrationRecord.CalibrationEndTime.ToString() + System.Environment.NewLine);

            lineList.Add(System.Environment.NewLine);

            lineList.Add("General" + System.Environment.NewLine);

            lineList.Add("  Parameter ........................ " + calibrationRecord.Parameter + System.Environment.NewLine);

            lineList.Add("  Instrument Serial Number ......... " + calibrationRecord.InstrumentSerialNumber + System.Environment.NewLine);

            lineList.Add("  Instrument Firmware Version ...... " + calibrationRecord.InstrumentFirmwareVersion + System.Environment.NewLine);

            lineList.Add("  Instrument Type .................. " + calibrationRecord.InstrumentType + System.Environment.NewLine);

            lineList.Add("  Instrument Name .................. " + calibrationRecord.InstrumentName + System.Environment.NewLine);

            lineList.Add("  Sensor Serial Number ............. " + calibrationRecord.SensorSerialNumber + System.Environment.NewLine);

            lineList.Add("  Sensor Firmware Version .......... " + calibrationRecord.SensorFirmwareVersion + System.Environment.NewLine);

            lineList.Add("  Calibrated By .................... " + calibrationRecord.CalibratedBy + System.Environment.NewLine);

            lineList.Add("  Calibration Status ............... " + calibrationRecord.CalibrationStatus + System.Environment.NewLine);

            lineList.Add("  QC Score ......................... " + calibrationRecord.QcScore + System.Environment.NewLine);

            lineList.Add(System.Environment.NewLine);

            if (calibrationRecord.CalibrationPointRecords != null)
            {
                // Points print in CalibrationPointNumber order but are labelled by position from
                // 1, so stored numbers 3 and 7 print as #1 and #2. A null collection skips this
                // section.
                var calibrationPointRecords = calibrationRecord.CalibrationPointRecords
                    .OrderBy(a => a.CalibrationPointNumber)
                    .ToList();

                for (int i = 0; i < calibrationPointRecords.Count; i++)
                {
                    lineList.Add("Calibration Point #" + (i + 1).ToString() + System.Environment.NewLine);

                    lineList.Add("  Pre Calibration Value ............ " + calibrationPointRecords[i].PreCalibrationValue + System.Environment.NewLine);

                    lineList.Add("  Post Calibration Value ........... " + calibrationPointRecords[i].PostCalibrationValue + System.Environment.NewLine);

                    lineList.Add("  Temperature ...................... " + calibrationPointRecords[i].Temperature + System.Environment.NewLine);

                    lineList.Add("  Standard Value ................... " + calibrationPointRecords[i].StandardValue + System.Environment.NewLine);

                    lineList.Add("  Is Stable ........................ " + calibrationPointRecords[i].IsStable + System.Environment.NewLine);

                    lineList.Add(System.Environment.NewLine);
                }
            }

            lineList.Add("Notes" + System.Environment.NewLine);

            foreach (string note in calibrationRecord.Notes)
                lineList.Add(note + System.Environment.NewLine);

            // The file name carries the local time to the second, e.g.
            // CalibrationRecord_14:05:09.txt, so two writes within the same second get the same
            // name.
            DependencyService.Get<IExport>().WriteCalibrationRecord(lineList, "CalibrationRecord_" + System.DateTime.Now.ToString("HH:mm:ss") + ".txt");
        }
    }
}
