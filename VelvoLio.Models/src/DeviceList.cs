/*
 * Carries a list of device names as event data, with each name wrapped in its own detail object.
 */
using System;
using System.Collections.Generic;

namespace VelvoLio.Models
{
    public class DeviceListModel : EventArgs
    {
        public List<DeviceDetailModel> DeviceNameList { get; set; }
    }

    public class DeviceDetailModel
    {
        public string DeviceName { get; set; }
    }
}
