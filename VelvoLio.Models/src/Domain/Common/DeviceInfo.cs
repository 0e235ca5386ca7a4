/*
 * Groups the software, hardware and product version details of a device. HardwareInfo prints as
 * Major.Minor, so Major 2 and Minor 1 give 2.1.
 */
using System;

namespace VelvoLio.Models.Domain.Common
{
    public class DeviceInfo
    {
        public SoftwareInfo SoftwareVersion { get; set; }
        public HardwareInfo HardwareVersion { get; set; }
        public ProductInfo ProductVersion { get; set; }
    }

    public class HardwareInfo
    {
        public string Major { get; set; }
        public string Minor { get; set; }

        public override string ToString()
        {
            return String.Format("{0}.{1}", Major, Minor);
        }
    }
}
