// Stand-in for Plugin.Media's CrossMedia: the gallery and camera hand back the photo the VELVOLIO_PHOTO
// setting names (none when unset, as when the user backs out).
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        private static IMedia instance;

        public static IMedia Current
        {
            get
            {
                if (instance == null)
                {
                    instance = new MediaImplementation();
                }
                return instance;
            }
        }
    }

    internal class MediaImplementation : IMedia
    {
        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        public bool IsPickPhotoSupported => true;

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options)
        {
            var photo = StandInHost.Setting("VELVOLIO_PHOTO");
            if (photo == null)
            {
                return Task.FromResult<MediaFile>(null);
            }
            StandInHost.Print("photo picked: " + photo);
            return Task.FromResult(new MediaFile(photo));
        }

        /// <summary>The photo is stored as options.Directory/options.Name in the app's data folder.</summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var photo = StandInHost.Setting("VELVOLIO_PHOTO");
            if (photo == null)
            {
                return Task.FromResult<MediaFile>(null);
            }
            var folder = Path.Combine(FileSystem.AppDataDirectory, options.Directory ?? string.Empty);
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, options.Name ?? Path.GetFileName(photo));
            File.Copy(photo, path, true);
            StandInHost.Print("photo taken: " + path);
            return Task.FromResult(new MediaFile(path));
        }
    }
}
