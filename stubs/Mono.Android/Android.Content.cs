// Stand-in for Android.Content: Context (with the broadcast registry and the app's assets), BroadcastReceiver,
// Intent, IntentFilter and Res.AssetManager; of the system services, the location service alone. A sent Intent is
// delivered to the matching receivers on the main loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.OS;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        private static readonly List<Tuple<BroadcastReceiver, IntentFilter, Context>> receivers = new List<Tuple<BroadcastReceiver, IntentFilter, Context>>();

        public const string LocationService = "location";

        public Res.AssetManager Assets { get; } = new Res.AssetManager();

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            return name == LocationService ? new Locations.LocationManager() : null;
        }

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (receivers)
            {
                receivers.Add(Tuple.Create(receiver, filter, this));
            }
            return null;
        }

        /// <summary>Stand-in only: the app's process ends; the receivers it registered go with it.</summary>
        public static void DropReceivers()
        {
            lock (receivers)
            {
                receivers.Clear();
            }
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (receivers)
            {
                receivers.RemoveAll(r => r.Item1 == receiver);
            }
        }

        /// <summary>Delivers the intent, on the main loop, once to each receiver with a matching filter.</summary>
        public virtual void SendBroadcast(Intent intent)
        {
            new Handler(Looper.MainLooper).Post(() =>
            {
                List<Tuple<BroadcastReceiver, IntentFilter, Context>> matching;
                lock (receivers)
                {
                    matching = receivers.Where(r => r.Item2.Action == intent.Action).GroupBy(r => r.Item1).Select(g => g.First()).ToList();
                }
                foreach (var r in matching)
                {
                    r.Item1.aborted = false;
                    r.Item1.OnReceive(r.Item3, intent);
                    if (r.Item1.aborted)
                    {
                        break;
                    }
                }
            });
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        internal bool aborted;

        public abstract void OnReceive(Context context, Intent intent);

        public void InvokeAbortBroadcast()
        {
            aborted = true;
        }
    }

    public class Intent : Java.Lang.Object
    {
        private readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; }

        public Intent PutExtra(string name, int value)
        {
            extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, IParcelable value)
        {
            extras[name] = value;
            return this;
        }

        public int GetIntExtra(string name, int defaultValue)
        {
            return extras.TryGetValue(name, out var value) && value is int i ? i : defaultValue;
        }

        public Java.Lang.Object GetParcelableExtra(string name)
        {
            return extras.TryGetValue(name, out var value) ? value as Java.Lang.Object : null;
        }
    }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter(string action)
        {
            Action = action;
        }

        internal string Action { get; }
    }
}

namespace Android.Content.Res
{
    /// <summary>The app's assets: the files in the Assets folder next to the program.</summary>
    public sealed class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName)
        {
            return File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
        }
    }
}
