/*
 * Builds the navigation menu as a tree of headers. Each header has a title and an icon key, and
 * four of them carry a collection of sub-entries. Every call creates new collections and objects,
 * so no two callers share entries. The menu view model calls this once, from its constructor.
 */
using System.Collections.ObjectModel;
using VelvoLio.Models.Menu;
using VelvoLio.Common;
using VelvoLio.Interface;
using Xamarin.Forms;
using VelvoLio.Shared.Helpers;
using VelvoLio.Shared.ViewModels.DataModels;
using Xamarin.Essentials;
using VelvoLio.Models.Domain.Enums;
using VelvoLio.Localization;
using VelvoLio.Controllers.Functionality;

namespace VelvoLio.Shared.ViewModels.Menu
{
    public class MasterPageMenuItems
    {
        /// <summary>
        /// Returns the headers in the order they appear in the menu. Headers with sub-items expand;
        /// the rest leave SubMenuItems unset.
        /// </summary>
        public ObservableCollection<MenuHeader> GetMenuItems()
        {
            // The sub-entry lists are built before the headers so each header can reference one.
            // An entry's position in its list is its position under the header.
            ObservableCollection<SubMenu> dataManagement = new ObservableCollection<SubMenu>
               {
                    new SubMenu{ Title = "Manage Recorded Data" },
                    new SubMenu{ Title = "Import Sonde Data" },
                    new SubMenu{ Title = "Transfer .bin file" },
               };

            ObservableCollection<SubMenu> siteManagementMenu = new ObservableCollection<SubMenu>
               {
                    new SubMenu{ Title = "Manage Site" },
                    new SubMenu{ Title = "Create Site" },
               };

            // This list is filled with Add calls rather than an initializer. The result is the
            // same kind of three-entry collection, in the order added.
            ObservableCollection<SubMenu> calibrationMenu = new ObservableCollection<SubMenu>();
            calibrationMenu.Add(new SubMenu { Title = "Calibrate Sensor" });
            calibrationMenu.Add(new SubMenu { Title = "Calibrate Records" });
            calibrationMenu.Add(new SubMenu { Title = "Sensor Reminder" });

            // These are two support entries, one for each contact channel: a call and an email.
            ObservableCollection<SubMenu> talrarelSupport = new ObservableCollection<SubMenu>
            {
                new SubMenu{ Title = "Call TALRAREL Support" },
                new SubMenu{ Title = "Email TALRAREL Support" },
            };

            // The eight headers appear in this order, top to bottom. Icon values are bare key
            // strings with no extension, unlike the .png file names that the footer properties in
            // the view model use.
            return new ObservableCollection<MenuHeader>
            {
                new MenuHeader
                {
                    Title = "Dashboard",
                    Icon = "Dashboard",
                },
                new MenuHeader
                {
                    Title = "Data Management",
                    Icon = "DataMgmt",
                    SubMenuItems = dataManagement,
                },
                new MenuHeader
                {
                    Title = "Site Management",
                    Icon = "SiteMgmt",
                    SubMenuItems = siteManagementMenu,
                },
                new MenuHeader
                {
                    Title = "Calibration",
                    Icon = "Calibration",
                    SubMenuItems = calibrationMenu,
                },
                new MenuHeader
                {
                    Title = "Device Setting",
                    Icon = "Devicesetting",
                },
                new MenuHeader
                {
                    Title = "Deployment",
                    Icon = "Deployment",
                },
                new MenuHeader
                {
                    Title = "App Setting",
                    Icon = "Setting",
                },
                new MenuHeader
                {
                    Title = "Contact TALRAREL",
                    Icon = "ContactUs",
                    SubMenuItems = talrarelSupport,
                }
            };
        }
    }
}
