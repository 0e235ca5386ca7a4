/*
 * Holds one device info parameter by name, with an integer value, its raw bytes and a serial
 * number.
 */
namespace VelvoLio.Models.ResponseModels
{
    public class AllDeviceInfoModel
    {
        public string ParameterName { get; set; }
        public int Value { get; set; }
        public byte[] ParameterValue { get; set; }
        public string SerialNumber { get; set; }
    }
}
