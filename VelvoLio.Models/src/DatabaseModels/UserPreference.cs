/*
 * Per-user settings row with an auto-incremented ID, an integer user id, interval text and the
 * last connected device name.
 */
using VelvoLio.Interface;
using SQLite;

namespace VelvoLio.Models.DatabaseModels
{
    public class UserPreference : IBusinessEntity
    {
        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }
        public int UserId { get; set; }
        public string IntervalTime { get; set; }

        public string LastConnectedDeviceName { get; set; }
      
    }
}
