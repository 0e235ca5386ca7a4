using System;

namespace VelvoLio.Models
{
    /// <summary>
    /// Describes one pending command: its request bytes, sequence number, expected data type and
    /// the handler to call.
    /// </summary>
    public class EventModel : IDisposable
    {
        public byte Command { get; set; }
        public EventHandler FunctionalityEvent { get; set; }
        public byte Sequence { get; set; }
        public Type DataType { get; set; }
        public byte[] RequestPacket { get; set; }

        /// <summary>
        /// Dispose only drops the handler reference so the anonymous delegate and what it captures
        /// can be collected.
        /// </summary>
        public void Dispose()//This method is required here to resolve memory leak due to anonymous functions used in utility class
        {
            FunctionalityEvent = null;
        }
    }
}
