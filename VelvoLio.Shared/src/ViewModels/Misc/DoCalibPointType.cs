/*
 * Two point types: Zero (value 0) and AirSat (value 1).
 */
namespace VelvoLio.Shared.ViewModels.Misc
{
    public enum DoCalibPointType
    {
        Zero,
        AirSat
    }
}
