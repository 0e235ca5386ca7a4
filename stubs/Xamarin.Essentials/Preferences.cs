// Stand-in for Xamarin.Essentials' Preferences and VersionTracking: values kept in preferences.txt in the
// app's data folder, so a later start of the app sees them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly object fileLock = new object();

        public static string Get(string key, string defaultValue)
        {
            string value;
            return Read().TryGetValue(key, out value) ? value : defaultValue;
        }

        public static bool Get(string key, bool defaultValue)
        {
            string value;
            return Read().TryGetValue(key, out value) ? bool.Parse(value) : defaultValue;
        }

        public static void Set(string key, string value)
        {
            Write(key, value);
        }

        public static void Set(string key, bool value)
        {
            Write(key, value.ToString());
        }

        private static string FilePath
        {
            get { return Path.Combine(FileSystem.AppDataDirectory, "preferences.txt"); }
        }

        /// <summary>One "key=value" line per preference, both escaped.</summary>
        private static Dictionary<string, string> Read()
        {
            lock (fileLock)
            {
                var values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                {
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        var parts = line.Split('=');
                        values[Uri.UnescapeDataString(parts[0])] = Uri.UnescapeDataString(parts[1]);
                    }
                }
                return values;
            }
        }

        /// <summary>A null value removes the key.</summary>
        private static void Write(string key, string value)
        {
            lock (fileLock)
            {
                var values = Read();
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }
                File.WriteAllLines(FilePath, values.Select(pair => Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value)));
            }
        }
    }

    public static class VersionTracking
    {
        private const string BuildsKey = "VersionTracking.Builds";

        public static string CurrentVersion
        {
            get { return "1.0"; }
        }

        public static string CurrentBuild
        {
            get { return "1"; }
        }

        public static bool IsFirstLaunchEver { get; private set; }

        public static bool IsFirstLaunchForCurrentBuild { get; private set; }

        /// <summary>Notes this start's build in the preferences; the flags tell what earlier starts had seen.</summary>
        public static void Track()
        {
            var builds = Preferences.Get(BuildsKey, string.Empty);
            var seen = builds.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            IsFirstLaunchEver = seen.Length == 0;
            IsFirstLaunchForCurrentBuild = !seen.Contains(CurrentBuild);
            if (IsFirstLaunchForCurrentBuild)
            {
                Preferences.Set(BuildsKey, string.Join(",", seen.Concat(new[] { CurrentBuild })));
            }
        }
    }
}
