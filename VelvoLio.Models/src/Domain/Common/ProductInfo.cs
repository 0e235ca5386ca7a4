namespace VelvoLio.Models.Domain.Common
{
    /// <summary>
    /// Identifies a product by its product, model and sub-model names.
    /// </summary>
    public class ProductInfo
    {
        public string Product { get; set; } //act like the main model class
        public string Model { get; set; } // each model has multiple sub models i.e variants
        public string SubModel { get; set; }
        public short PortsCount { get; set; }

        /// <summary>
        /// Joins the three names with dots, so null parts leave empty segments, e.g. "A.B.".
        /// </summary>
        public override string ToString()
        {
            return $"{Product}.{Model}.{SubModel}";
        }
    }   
}
