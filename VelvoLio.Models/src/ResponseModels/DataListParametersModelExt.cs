using System.Collections.Generic;

namespace VelvoLio.Models.ResponseModels
{
    /// <summary>
    /// Parameter list for one data frame, matched to its data by the sequence number.
    /// </summary>
    public class DataListParametersModelExt
    {
        /// <summary>
        /// Sequence number of the data frame. Used to know to which data frame this data belongs to.
        /// </summary>
        public int Sequence { get; set; }

        /// <summary>
        /// May contain entries from several addresses.
        /// </summary>
        public List<DataListParametersModel> ParamsList { get; set; }
    }
}
