namespace VelvoLio.Controllers
{
    /// <summary>
    /// CommandManager State description
    /// </summary>
    public enum CommandManagerState
    {
        /// <summary>
        /// Idle
        /// </summary>
        Idle = 0,
        /// <summary>
        /// Executing
        /// </summary>
        Executing,
        /// <summary>
        /// Processing
        /// </summary>
        Processing
    }
}
