using System.Collections.Generic;

namespace VelvoLio.Models.ResponseModels
{
    /// <summary>
    /// One data frame's float values with its sequence number.
    /// </summary>
    public class AddressDataListModel
    {
        /// <summary>
        /// Sequence number of the data frame. Used to know to which data frame this data belongs to.
        /// </summary>
        public int Sequence { get; set; }

        /// <summary>
        /// This is the data time stamp. If our MCM is in listening mode this will have little or no value.
        /// </summary>
        public object DateTimeStamp { get; set; }

        /// <summary>
        /// Actual data. This will be a list of data generic type used in our handlers. Can be converted to appropriate data type.
        /// </summary>
        public List<float> ListData { get; set; }
    }
}
