// Stand-in for Xamarin.Forms.Platform.Android's Forms class and platform services: Forms.Init hands Xamarin.Forms
// the main loop (BeginInvokeOnMainThread, StartTimer, animations), RuntimePlatform "Android", the phone idiom,
// named font sizes and the system resources; the effects the app's assemblies export are registered.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static global::Android.Content.Context Context { get; private set; }

        public static void Init(global::Android.Content.Context activity, Bundle bundle)
        {
            Context = activity;
            global::Android.StandIn.Print = StandInHost.Print;
            Device.PlatformServices = new AndroidPlatformServices();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Registrar.RegisterAll(new Type[0]);
        }

        private sealed class AndroidPlatformServices : IPlatformServices
        {
            private readonly Handler handler = new Handler(Looper.MainLooper);

            public bool IsInvokeRequired => !Looper.IsMainThread;

            public string RuntimePlatform => Device.Android;

            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action)
            {
                handler.Post(action);
            }

            /// <summary>Runs the callback on the main loop every interval while it returns true.</summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                handler.PostDelayed(() =>
                {
                    if (callback())
                    {
                        StartTimer(interval, callback);
                    }
                }, (long)interval.TotalMilliseconds);
            }

            public Ticker CreateTicker()
            {
                return new LoopTicker();
            }

            public Assembly[] GetAssemblies()
            {
                return AppDomain.CurrentDomain.GetAssemblies();
            }

            public string GetHash(string input)
            {
                return GetMD5Hash(input);
            }

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                {
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
                }
            }

            /// <summary>Android's sizes from the Xamarin.Forms documentation's table of named font sizes.</summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Header: return 96;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Caption: return 12;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name)
            {
                return Color.Default;
            }

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                throw new NotSupportedException("The stand-in has no network.");
            }

            public IIsolatedStorageFile GetUserStoreForApplication()
            {
                throw new NotSupportedException("The stand-in has no isolated storage.");
            }

            public void OpenUriAction(Uri uri)
            {
                StandInHost.Print("open: " + uri);
            }

            public void QuitApplication()
            {
                StandInHost.Print("quit");
            }

            /// <summary>Nothing is drawn, so native views have no size.</summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                return new SizeRequest(Size.Zero);
            }
        }

        /// <summary>Animation frames on the main loop, about 60 a second while enabled.</summary>
        private sealed class LoopTicker : Ticker
        {
            private int run;

            protected override void EnableTimer()
            {
                int current = ++run;
                Device.StartTimer(TimeSpan.FromMilliseconds(16), () =>
                {
                    if (current == run)
                    {
                        SendSignals();
                    }
                    return current == run;
                });
            }

            protected override void DisableTimer()
            {
                run++;
            }
        }

        private sealed class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                return new ResourceDictionary();
            }
        }
    }
}
