using Android.OS;
using VelvoLio.AndroidBluetoothFramework.Database;
using VelvoLio.AndroidBTFramework.Controller;
using VelvoLio.Controller;
using VelvoLio.Interface;
using VelvoLio.Interfaces;
using VelvoLio.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace VelvoLio.Droid
{
    public class MainActivity : FormsAppCompatActivity
    {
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
