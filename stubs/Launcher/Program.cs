// Stand-in for Android starting the app: takes the settings (environment variables, or --name=value arguments),
// makes the app's data folder its home (Environment.SpecialFolder.Personal is <home>/Documents), puts the stand-in
// sonde in range, starts MainActivity and runs the main loop; what the phone shows is printed.
using System;
using System.IO;
using Android.App;
using StandInSonde;
using VelvoLio.Droid;
using Xamarin.Essentials;

namespace VelvoLio.Launcher
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            foreach (var arg in args)
            {
                int equals = arg.IndexOf('=');
                if (!arg.StartsWith("--") || equals < 0)
                {
                    Console.Error.WriteLine("usage: VelvoLio.Launcher [--NAME=value]...");
                    return;
                }
                Environment.SetEnvironmentVariable(arg.Substring(2, equals - 2), arg.Substring(equals + 1));
            }
            var home = FileSystem.AppDataDirectory;
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            Sonde.PutInRange();
            Activity.Launch<MainActivity>();
            Android.OS.Looper.Loop();
        }
    }
}
