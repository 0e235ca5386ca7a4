/*
 * Manages the user-login settings: the list of stored users, a toggled form for adding a user, and
 * the require-login switch. The constructor loads the user list. The add command validates the
 * pending UserDetail, saves it through DBController, then reloads the list, hides the form and
 * starts a fresh UserDetail. RequireUserLogin is read from device Preferences at construction and
 * is written back only when UpdateUserLoginPermission is called.
 */
using VelvoLio.Controller.Functionality;
using VelvoLio.Controllers.Database;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models.DatabaseModels;
using Rg.Plugins.Popup.Services;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelvoLio.Shared.ViewModels.App_Setting
{
    public class LoginSettingPageViewModel : VMBase
    {
        private bool _requirePasswordLogin;
        private UserDetail _userDetail;

        private ObservableCollection<UserDetail> _users;
        /// <summary>
        /// True shows the add-user form. It starts true and is cleared after a successful save or
        /// by the visibility command.
        /// </summary>
        private bool _canAddUser = true;
        /// <summary>
        /// Read once when the view model is created; changes made through the property persist only
        /// after UpdateUserLoginPermission runs.
        /// </summary>
        private bool _requireUserLogin = Preferences.Get("RequireUserLogin", false);

        public ICommand AddUserVisibleCommand { get; private set; }
        public ICommand AddUserCommand { get; private set; }

        public bool CanAddUser
        {
            get => _canAddUser;
            set
            {
                _canAddUser = value;
                OnPropertyChanged(nameof(CanAddUser));
            }
        }
        public bool RequireUserLogin
        {
            get => _requireUserLogin;
            set
            {
                _requireUserLogin = value;
                OnPropertyChanged(nameof(RequireUserLogin));
            }
        }
        public bool RequirePasswordLogin
        {
            get => _requirePasswordLogin;
            set
            {
                _requirePasswordLogin = value;
                OnPropertyChanged(nameof(RequirePasswordLogin));
            }
        }
        /// <summary>
        /// The object the add-user form edits; it is replaced after each successful save so the
        /// form starts empty.
        /// </summary>
        public UserDetail UserDetail
        {
            get => _userDetail;
            set
            {
                _userDetail = value;
                OnPropertyChanged(nameof(UserDetail));
            }
        }
        public ObservableCollection<UserDetail> Users
        {
            get => _users;
            set
            {
                _users = value;
                OnPropertyChanged(nameof(Users));
            }
        }

        public LoginSettingPageViewModel()
        {
            UserDetail = new UserDetail();
            AddUserVisibleCommand = new Command<bool>(OnAddUserVisibleExecuted);
            AddUserCommand = new Command(AddNewUser);
            GetAllUsers();
        }

        #region Implementation

        /// <summary>
        /// Validation errors are shown as an alert and stop the save. If SaveUser returns false, no
        /// message is shown and the form keeps its input.
        /// </summary>
        private void AddNewUser()
        {
            string error = ValidateNewUser();
            if (!string.IsNullOrEmpty(error))
            {
                UIMessageController.DisplayCustomAlert(error);
                return;
            }
            var isSaved = DBController.Instance.SaveUser(UserDetail);
            if (isSaved)
            {
                UIMessageController.DisplayCustomAlert("Successfully added user");
                GetAllUsers();
                CanAddUser = false;
                UserDetail = new UserDetail();
            }
        }

        /// <summary>
        /// Hiding the form clears the id and password on the existing UserDetail rather than
        /// replacing it, so the same bound instance stays in place.
        /// </summary>
        private void OnAddUserVisibleExecuted(bool value)
        {
            CanAddUser = value;
            if (!value)
            {
                UserDetail.UserId = string.Empty;
                UserDetail.Password = string.Empty;
            }
        }

        private void GetAllUsers()
        {
            // Users is replaced only when the query returns a list. On null it keeps its previous
            // value, which is null before the first successful load. The list is sorted by UserId
            // before binding.
            var users = DBController.Instance.GetAllUsersWithoutDefaultUser();
            if (users != null)
            {
                Users = new ObservableCollection<UserDetail>(users.OrderBy(u => u.UserId).ToList());
            }
        }

        /// <summary>
        /// Returns an empty string when the user is valid. Blank or whitespace-only ids fail first.
        /// Otherwise the id is trimmed for the lookup, so "  tech1 " is checked as "tech1" against
        /// the existing users.
        /// </summary>
        private string ValidateNewUser()
        {
            string error = string.Empty;

            if (string.IsNullOrWhiteSpace(UserDetail.UserId))
            {
                error = "User id required";
            }
            else if (DBController.Instance.GetUser(UserDetail.UserId.Trim()) != null)
            {
                error = "User already exist";
            }
           
            return error;
        }
        /// <summary>
        /// Must be called for the toggle to persist under "RequireUserLogin", the same key that is
        /// read at construction.
        /// </summary>
        public void UpdateUserLoginPermission()
        {
            Preferences.Set("RequireUserLogin", RequireUserLogin);
        }
        #endregion
    }
}
