using Android.Bluetooth;
using Android.Content;
using System;
using VelvoLio.AndroidBTFramework.CustomEventArgs;

namespace VelvoLio.AndroidBTFramework.Bluetooth
{
    /// <summary>
    /// Receives the discovery and bond broadcasts and raises them as events for the controller.
    /// </summary>
    public class BluetoothReceiver : BroadcastReceiver
    {
        public delegate void DeviceFoundEventHandler(object sender, DeviceFoundEventArgs e);

        public delegate void BondStateChangedEventHandler(object sender, BondStateChangedEventArgs e);

        public event DeviceFoundEventHandler DeviceFound;

        public event EventHandler DiscoveryStarted;

        public event EventHandler DiscoveryFinished;

        public event BondStateChangedEventHandler BondStateChanged;

        /// <summary>
        /// The found devices are matched against the identifier by the controller's DeviceFound handler.
        /// </summary>
        public BluetoothReceiver(string deviceIdentifier)
        {
        }

        public override void OnReceive(Context context, Intent intent)
        {
            switch (intent.Action)
            {
                case BluetoothDevice.ActionFound:
                    DeviceFound?.Invoke(this, new DeviceFoundEventArgs((BluetoothDevice)intent.GetParcelableExtra(BluetoothDevice.ExtraDevice)));
                    break;
                case BluetoothAdapter.ActionDiscoveryStarted:
                    DiscoveryStarted?.Invoke(this, EventArgs.Empty);
                    break;
                case BluetoothAdapter.ActionDiscoveryFinished:
                    DiscoveryFinished?.Invoke(this, EventArgs.Empty);
                    break;
                case BluetoothDevice.ActionBondStateChanged:
                    BondStateChanged?.Invoke(this, new BondStateChangedEventArgs((BluetoothDevice)intent.GetParcelableExtra(BluetoothDevice.ExtraDevice),
                        (Bond)intent.GetIntExtra(BluetoothDevice.ExtraPreviousBondState, (int)Bond.None),
                        (Bond)intent.GetIntExtra(BluetoothDevice.ExtraBondState, (int)Bond.None)));
                    break;
            }
        }
    }
}
