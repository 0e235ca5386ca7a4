using System.Collections.Generic;
using VelvoLio.Models.ResponseModels;

namespace VelvoLio.Controllers.Functionality
{
    public partial class LiveDataController
    {
        /// <summary>
        /// The devices of the network, in the order of the parameter-code (43) reply; empty until it
        /// comes.
        /// </summary>
        public List<AddressDataParamListModel> DeviceTypeCodeList { get; set; } = new List<AddressDataParamListModel>();
    }
}
