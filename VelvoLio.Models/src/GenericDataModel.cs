using System;
using VelvoLio.Interface;

namespace VelvoLio.Models
{
    /// <summary>
    /// Event arguments carrying a parsed response and the address it came from.
    /// </summary>
    public class GenericDataModel : EventArgs, IGenericDataModel
    {
        public object Response { get; set; }

        public byte[] SourceAddress { get; set; }

        /// <summary>
        /// Used to maintain the Gems request packet details to determine if it has completed/succeeded/failed. The default value for this property will be null.
        /// </summary>
        public IYSIPPacket RequestPacket { get; set; }
    }
}
