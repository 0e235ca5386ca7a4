// Stand-in for Microsoft.AppCenter's AppCenter: starting the SDK with its services is printed.
using System;
using System.Linq;
using Xamarin.Forms.Platform.Android;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            StandInHost.Print("appcenter started: " + string.Join(", ", services.Select(service => service.Name)));
        }
    }
}
