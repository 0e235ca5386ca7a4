namespace VelvoLio.Models.ResponseModels
{
    /// <summary>
    /// Data transferred from one address.
    /// </summary>
    public class TransferModel
    {
        public int Address { get; set; }

        /// <summary>
        /// This data will be a comma seperated string.
        /// </summary>
        public string Data { get; set; }
    }
}
