/*
 * Empty class with no members; it parses no response.
 */
namespace VelvoLio.Commands.Specific.SOADCP
{
    class ModbusSamplePeriod
    {
    }
}
