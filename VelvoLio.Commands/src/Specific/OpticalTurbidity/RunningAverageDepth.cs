/*
 * Empty class; declares no members and parses no response.
 */
namespace VelvoLio.Commands.Specific.OpticalTurbidity
{
    class RunningAverageDepth
    {
    }
}
