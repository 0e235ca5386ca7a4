/*
 * One row of an editable device list: an ID, an element name and an on/off flag.
 */
namespace VelvoLio.Models
{
    public class EditDeviceListModel
    {
        public int ID { get; set; }
        public string ElementName { get; set; }
        public bool IsEnabled { get; set; }
    }
}
