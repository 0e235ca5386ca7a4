/*
 * Holds one shared int array; readonly fixes only the reference, not its two elements.
 */
namespace VelvoLio.Common
{
    public class CommandVariableConstants
    {
        public CommandVariableConstants()
        {
        }
        public static readonly int[] DEVICE_MEASUREMENT_SONDE = { 0x00, 0x01 };
    }
}
