namespace VelvoLio.Common
{
    /// <summary>
    /// Returns the check bytes for the given data; length depends on the implementation.
    /// </summary>
    public interface ICalculateCrc
    {
        /// <summary>
        /// Calculates the CRC.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        byte[] Calculate(byte[] data);
    }
}
