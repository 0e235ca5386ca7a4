using System;
using VelvoLio.Models.Domain.Enums;

namespace VelvoLio.CalibrationInterface
{
    /// <summary>
    /// One calibratable measurement of a device.
    /// </summary>
    public interface IDeviceParameter
    {
        string Name { get; set; }
        DateTime LastCalibrationDate { get; set; }
        QCValue QCScore { get; set; }
        byte[] DeviceMeasurement { get; set; }
        string RootUnit { get; set; }
    }
}
