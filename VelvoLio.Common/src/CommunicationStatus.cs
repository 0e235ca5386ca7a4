/*
 * Link states; Connected and READY are aliases equal to Alive (1).
 */
namespace VelvoLio.Common
{
    public enum CommunicationStatus
    {
        Unknown = 0,
        Alive = 1,
        Interrupted = 2,
        Disconnected = 3,
        Connected = Alive,
        READY = Alive
    }
}
