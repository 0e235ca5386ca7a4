/*
 * Pairs an outgoing request's bytes with its sequence number.
 */
namespace VelvoLio.Models.RequestModels
{
    public class RequestModel
    {
        public byte[] RequestByte { get; set; }
        public byte SequenceNumber { get; set; }
    }
}
