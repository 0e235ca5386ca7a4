/*
 * A menu entry with a title, an icon and optional sub-items, whose expanded state notifies bound
 * views when it changes.
 */
using MvvmHelpers;
using System.Collections.ObjectModel;

namespace VelvoLio.Models.Menu
{
    public class MenuHeader : ObservableObject
    {
        bool _isSubMenuVisible;

        public string Title { get; set; }
        public string Icon { get; set; }
        public ObservableCollection<SubMenu> SubMenuItems { get; set; }

        /// <summary>
        /// The setter raises the change notification on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public bool IsSubMenuVisible
        {
            get
            {
                return _isSubMenuVisible;
            }

            set
            {
                _isSubMenuVisible = value;
                OnPropertyChanged(nameof(IsSubMenuVisible));
            }
        }

        /// <summary>
        /// False when the sub-item collection is null or empty. It raises no notification of its
        /// own, so a view sees a changed count only when it reads the property again.
        /// </summary>
        public bool HasSubMenu
        {
            get
            {
                if (SubMenuItems?.Count > 0)
                    return true;

                return false;
            }
        }
    }
}
