/*
 * Collects the result of one sensor calibration: the instrument and sensor identity, the timing,
 * the status and score, and two lists of notes and per-point records. The constructor creates both
 * lists. They can be replaced only from inside the class, so a record never starts with a null
 * list. The two Add methods filter input before adding it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelvoLio.Models
{
    public class CalibrationRecord
    {
        public CalibrationRecord()
        {
            Notes = new List<string>();
            CalibrationPointRecords = new List<CalibrationPointRecord>();
        }

        public void AddNotes(string note)
        {
            //Do not add notes if it is empty 
            if (string.IsNullOrEmpty(note))
                return;

            Notes.Add(note);
        }

        /// <summary>
        /// Through this method a new record replaces the first earlier one with the same point
        /// number. For example, adding point 2 twice leaves only the second, now at the end of the
        /// list. A null record is ignored.
        /// </summary>
        public void AddCalibrationPointRecord(CalibrationPointRecord calibrationPointRecord)
        {
            if (calibrationPointRecord == null)
                return;

            //Check if a record already exists for the current calibration point. 
            //If so, remove it from the list. 
            if (CalibrationPointRecords.Any(record => record.CalibrationPointNumber == calibrationPointRecord.CalibrationPointNumber))
                CalibrationPointRecords.Remove(CalibrationPointRecords.First(record => record.CalibrationPointNumber == calibrationPointRecord.CalibrationPointNumber));

            CalibrationPointRecords.Add(calibrationPointRecord);
        }

        public string SensorType { get; set; }
        public DateTime LastCalibrationTime { get; set; }
        public DateTime CalibrationStartTime { get; set; }
        public DateTime CalibrationEndTime { get; set; }
        public string Parameter { get; set; }
        public string InstrumentSerialNumber { get; set; }
        public string InstrumentFirmwareVersion { get; set; }
        public string InstrumentType { get; set; }
        public string InstrumentName { get; set; }
        public string SensorSerialNumber { get; set; }
        public string SensorFirmwareVersion { get; set; }
        public string CalibratedBy { get; set; }
        public string CalibrationStatus { get; set; }
        public string QcScore { get; set; }
        public IList<CalibrationPointRecord> CalibrationPointRecords { get; private set; }
        public IList<string> Notes { get; private set; }
    }
}
