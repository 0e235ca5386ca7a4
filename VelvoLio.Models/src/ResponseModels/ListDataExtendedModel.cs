using System.Collections.Generic;

namespace VelvoLio.Models.ResponseModels
{
    /// <summary>
    /// Float values of one data frame; the sequence number pairs them with the parameter list of
    /// the same frame.
    /// </summary>
    public class ListDataExtendedModel
    {
        /// <summary>
        /// Sequence number of the data frame. Used to know to which data frame this data belongs to.
        /// </summary>
        public int Sequence { get; set; }
        /// <summary>
        /// Actual data. This will be a list of data generic type used in our handlers. Can be converted to appropriate data type.
        /// </summary>
        public List<float> ListData { get; set; }
    }
}
