// Stand-in for Xamarin.Essentials' FileSystem: the app's private data folder is the VELVOLIO_APP_DATA
// setting (default ./device/data).
using System.IO;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory
        {
            get
            {
                var path = Path.GetFullPath(StandInHost.Setting("VELVOLIO_APP_DATA", "./device/data"));
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
