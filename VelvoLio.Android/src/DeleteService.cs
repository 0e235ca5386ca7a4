using System.IO;
using VelvoLio.Interfaces;

namespace VelvoLio.Droid
{
    public class DeleteService : IDeleteService
    {
        /// <summary>
        /// False when the file is not there; File.Delete's UnauthorizedAccessException and
        /// IOException go to the caller.
        /// </summary>
        public bool DeleteFileFromDownload(string fileName, string folderName)
        {
            var path = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, folderName, fileName);
            if (!File.Exists(path))
            {
                return false;
            }
            File.Delete(path);
            return true;
        }
    }
}
