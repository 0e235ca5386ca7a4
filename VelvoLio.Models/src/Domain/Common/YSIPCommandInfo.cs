using System.Collections.Generic;

namespace VelvoLio.Models.Domain.Common
{
    /// <summary>
    /// Describes one command to send to a device before it is turned into a packet.
    /// </summary>
    public class YSIPCommandInfo
    {
        /// <summary>
        /// Variable like SetTimezone
        /// </summary>
        public int Variable { get; set; }

        /// <summary>
        ///Device address
        /// </summary>
        public byte[] DestinationAddress { get; set; }

        /// <summary>
        ///Value that user have to set
        /// </summary>
        public List<byte> Data { get; set; }
    }
}
