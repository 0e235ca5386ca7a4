namespace VelvoLio.Models.ResponseModels
{
    /// <summary>
    /// Represents model for SMARTqc response received from instrument
    /// </summary>
    public class QCModel
    {
        /// <summary>
        /// Parameter and address stay raw bytes, as received.
        /// </summary>
        public byte[] Parameter { get; set; }
        public byte[] Address { get; set; }
        public int QCScore { get; set; }
    }
}
