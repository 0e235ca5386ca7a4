// Stand-in for Microsoft.AppCenter.Crashes' Crashes: a handled error reported is printed with its properties.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Platform.Android;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties)
        {
            var details = string.Join(", ", properties.Select(pair => pair.Key + "=" + pair.Value));
            StandInHost.Print("error reported: " + exception.Message + " {" + details + "}");
        }
    }
}
