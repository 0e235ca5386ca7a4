/*
 * Pairs a command ID with the response parser and the device measurement codes used for it.
 */
using VelvoLio.Interface;

namespace VelvoLio.Models
{
    public class CommandParserModel
    {
        public int CommandID { get; set; }
        public IResponseParser CommandParser { get; set; }
        public int[] DeviceMeasurement { get; set; }
    }
}
