/*
 * Links a parameter code to the port and the bus address reporting it.
 */
namespace VelvoLio.Models.ResponseModels
{
    public class DataListParametersModel
    {
        public int Port { get; set; }
        public int Code { get; set; }
        public byte[] Address { get; set; }
    }
}
