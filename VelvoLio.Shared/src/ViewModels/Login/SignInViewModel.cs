using System.Linq;
using System.Windows.Input;
using VelvoLio.Controller.Functionality;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models.DatabaseModels;
using Xamarin.Forms;

namespace VelvoLio.Shared.ViewModels.Login
{
    /// <summary>
    /// Signs in a user stored in the database; the dropdown picks one of the stored user IDs.
    /// </summary>
    public class SignInViewModel : VMBase
    {
        private UserDetail _userDetail = new UserDetail();
        public UserDetail UserDetail
        {
            get { return _userDetail; }
            set
            {
                _userDetail = value;
                OnPropertyChanged(nameof(UserDetail));
            }
        }

        public ICommand SignInDropdownCommand { get; private set; }

        public SignInViewModel()
        {
            SignInDropdownCommand = new Command(OnSignInDropdown);
        }

        /// <summary>
        /// True when the typed ID belongs to a stored user; otherwise an alert is shown and the ID
        /// stays as typed.
        /// </summary>
        public bool ExecuteSignInButtonCommand()
        {
            if (string.IsNullOrWhiteSpace(UserDetail.UserId) || DBController.Instance.GetUser(UserDetail.UserId.Trim()) == null)
            {
                UIMessageController.DisplayCustomAlert("User does not exist");
                return false;
            }
            UserDetail.UserId = UserDetail.UserId.Trim();
            return true;
        }

        private async void OnSignInDropdown()
        {
            var userIds = DBController.Instance.GetAllUsersWithoutDefaultUser()?.Select(u => u.UserId).OrderBy(u => u).ToArray();
            if (userIds == null || userIds.Length == 0)
            {
                UIMessageController.DisplayCustomAlert("No users available");
                return;
            }
            string selected = await ShowActionSheet("Select user", "Cancel", null, userIds);
            if (userIds.Contains(selected))
            {
                UserDetail.UserId = selected;
            }
        }
    }
}
