/*
 * Only an empty constructor; it implements no parser interface.
 */
using VelvoLio.Interface;

namespace VelvoLio.Commands.Shared
{
    internal class DataCalibrationStatusRequest
    {
        public DataCalibrationStatusRequest()
        {

        }
    }
}
