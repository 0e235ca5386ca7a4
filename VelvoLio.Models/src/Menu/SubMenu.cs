/*
 * A titled sub-menu item whose visibility setter raises a change notification on every assignment,
 * even when the value is unchanged.
 */
using MvvmHelpers;

namespace VelvoLio.Models.Menu
{
    public class SubMenu : ObservableObject
    {
        bool _isVisible;

        public string Title { get; set; }
        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }

            set
            {
                _isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }
    }
}
