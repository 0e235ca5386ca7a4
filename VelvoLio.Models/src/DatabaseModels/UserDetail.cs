/*
 * A user row whose UserId and Password raise property-changed notices through
 * ObservableObject.SetProperty, which does nothing when the value is unchanged. The other
 * properties notify no one. The Unique index on UserId makes an insert fail when that id already
 * exists.
 */
using VelvoLio.Interface;
using MvvmHelpers;
using SQLite;

namespace VelvoLio.Models.DatabaseModels
{
    public class UserDetail : ObservableObject, IBusinessEntity
    {
        private string _userId;
        private string _password;

        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }
        [Unique]
        public string UserId
        {
            get => _userId;
            set => SetProperty(ref _userId, value);
        }
        public string UserName { get; set; }
        public string EmailId { get; set; }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }
    }
}
