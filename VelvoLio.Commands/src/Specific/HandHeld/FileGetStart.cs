/*
 * Empty class with no members; it holds no state and parses nothing.
 */
namespace VelvoLio.Commands.Specific.HandHeld
{
    class FileGetStart
    {
    }
}
