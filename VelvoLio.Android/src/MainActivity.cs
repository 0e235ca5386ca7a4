using Android.OS;
using VelvoLio.AndroidBluetoothFramework.Database;
using VelvoLio.AndroidBTFramework.Controller;
using VelvoLio.Common;
using VelvoLio.Controller;
using VelvoLio.Controller.Functionality;
using VelvoLio.Interface;
using VelvoLio.Interfaces;
using VelvoLio.Localization;
using VelvoLio.Shared.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace VelvoLio.Droid
{
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Listens, once for the process, for a lost link (Bluetooth turned off or the device gone): the app forgets
        /// the device, as a disconnect does, and tells the user. Not Application.Current, which VMBase.Disconnect
        /// unsubscribes; the work waits for the main loop so that the live page hears the message too.
        /// </summary>
        private static readonly object interruptionListener = new object();

        static MainActivity()
        {
            MessagingCenter.Subscribe<string>(interruptionListener, MessengerKeys.DEVICE_INTERRUPTED, deviceName => Device.BeginInvokeOnMainThread(() =>
            {
                new VMBase().Disconnect();
                UIMessageController.DisplayAlert("Alert", string.Format(GenericConstants.DEVICE_INTERRUPTED_ALERT, deviceName), "OK");
            }));
        }

        /// <summary>
        /// The platform classes and the Bluetooth connection are in place before App is created:
        /// App's constructor sets the locale and its first page may reach CommunicationController.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Forms.Init(this, savedInstanceState);
            DependencyService.Register<IMessage, ToastMessage>();
            DependencyService.Register<IExport, ExportService>();
            DependencyService.Register<IDeleteService, DeleteService>();
            DependencyService.Register<ISettingsService, SettingsService>();
            DependencyService.Register<ILocalize, Localize>();
            DependencyService.Register<IDBConnection, AndroidDatabaseService>();
            CommunicationController.Instance.Initialize(new AndroidBluetoothController());
            LoadApplication(new App());
        }
    }
}
