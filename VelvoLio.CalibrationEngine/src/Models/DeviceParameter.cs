/*
 * Holds one device's calibration record; only the last calibration date and QC score are set
 * through the inherited SetProperty, so the name, measurement bytes and root unit change without
 * going through it.
 */
using System;
using VelvoLio.CalibrationInterface;
using VelvoLio.Models.Domain.Enums;

namespace VelvoLio.CalibrationEngine.Models
{
    public class DeviceParameter : Common.NotifyProperty, IDeviceParameter
    {
        private DateTime _lastCalibrationDate;
        private QCValue _qcScore;

        public string Name { get; set; }
        public DateTime LastCalibrationDate
        {
            get => _lastCalibrationDate;
            set => SetProperty(ref _lastCalibrationDate, value);
        }

        public QCValue QCScore
        {
            get => _qcScore;
            set => SetProperty(ref _qcScore, value);
        }

        public byte[] DeviceMeasurement { get; set; }

        public string RootUnit { get; set; }
    }
}
