/*
 * Empty class with no members; it parses no response data.
 */
namespace VelvoLio.Commands.Specific.OpticalDissolvedOxygen
{
    class ComponentFilterDepth
    {
    }
}
