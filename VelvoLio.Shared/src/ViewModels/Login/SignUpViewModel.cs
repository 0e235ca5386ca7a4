using VelvoLio.Controllers.Functionality;
using VelvoLio.Models.DatabaseModels;

namespace VelvoLio.Shared.ViewModels.Login
{
    /// <summary>
    /// Creates a local user; SaveUser writes the UserDetail row and its UserPreference row.
    /// </summary>
    public class SignUpViewModel : VMBase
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

        /// <summary>
        /// An ID already taken is refused; resultMessage is always set for the page's alert.
        /// </summary>
        public bool ExecuteSignUpButtonCommand(out string resultMessage)
        {
            if (string.IsNullOrWhiteSpace(UserDetail.UserId))
            {
                resultMessage = "User id required";
                return false;
            }
            if (DBController.Instance.GetUser(UserDetail.UserId.Trim()) != null)
            {
                resultMessage = "User already exist";
                return false;
            }
            if (!DBController.Instance.SaveUser(UserDetail))
            {
                resultMessage = "Unable to sign up";
                return false;
            }
            resultMessage = "Successfully signed up";
            return true;
        }
    }
}
