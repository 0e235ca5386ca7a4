// Stand-in for Android.App: Activity (started by the host with Activity.Launch) and Application.Context.
using Android.Bluetooth;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public class Activity : Context
    {
        /// <summary>Stand-in only: what Android does to start an activity; runs OnCreate on the calling thread as the main thread.</summary>
        public static T Launch<T>(Bundle savedInstanceState = null) where T : Activity, new()
        {
            var activity = new T();
            return Looper.MainLooper.Run(() =>
            {
                activity.OnCreate(savedInstanceState);
                return activity;
            });
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual void StartActivityForResult(Intent intent, int requestCode)
        {
            if (intent.Action == BluetoothAdapter.ActionRequestEnable)
            {
                StandIn.Print("bluetooth: asked to turn on -> yes");
                BluetoothAdapter.DefaultAdapter.Enable();
                return;
            }
            StandIn.Print("start activity: " + intent.Action);
        }

        public virtual void Finish()
        {
            StandIn.Print("finish: " + GetType().Name);
        }
    }

    public class Application : Context
    {
        private static readonly Application context = new Application();

        public static Context Context => context;
    }
}
