using System.Collections.ObjectModel;
using VelvoLio.Models.Menu;

namespace VelvoLio.Shared.ViewModels.Login
{
    /// <summary>
    /// Offline menu; OfflinePage.xaml.cs matches these titles literally.
    /// </summary>
    public class OfflinePageViewModel : VMBase
    {
        public ObservableCollection<MenuHeader> OfflineItems { get; } = new ObservableCollection<MenuHeader>
        {
            new MenuHeader { Title = "Manage Site", Icon = "SiteMgmt" },
            new MenuHeader { Title = "View Recorded Data", Icon = "DataMgmt" },
            new MenuHeader { Title = "Create New Site", Icon = "SiteMgmt" },
            new MenuHeader { Title = "App Setting", Icon = "Setting" },
            new MenuHeader { Title = "Contact TALRAREL", Icon = "ContactUs" },
        };
    }
}
