/*
 * Empty internal class with no members, fields or behaviour of its own.
 */
namespace VelvoLio.Commands
{
    internal class CommandBase
    {
    }
}
