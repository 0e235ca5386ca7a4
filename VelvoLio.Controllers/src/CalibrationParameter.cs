/*
 * Four calibration parameters with fixed integer values 0 to 3.
 */
namespace VelvoLio.Controllers
{
    public enum CalibrationParameter
    {
        BgaPcRfu = 0,
        BgaPcUg = 1,
        BgaPeRfu = 2,
        BgaPeUg = 3,
    }
}
