using Android.Content;
using Android.Bluetooth;
using System;
using VelvoLio.AndroidBTFramework.Controller;

namespace VelvoLio.AndroidBTFramework.Bluetooth
{
    public class BTPairingReceiver : BroadcastReceiver
    {
        private static BTPairingReceiver instance;

        public static BTPairingReceiver Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BTPairingReceiver();
                }
                return instance;
            }
        }
        public override void OnReceive(Context context, Intent intent)
        {
            if (intent.Action == BluetoothDevice.ActionPairingRequest)
            {
                BluetoothDevice device = (BluetoothDevice)intent.GetParcelableExtra(BluetoothDevice.ExtraDevice);
                if (device == null)
                {
                    return;
                }
                int type = intent.GetIntExtra(BluetoothDevice.ExtraPairingVariant, 0);
                if (type == 0)
                {
                    this.InvokeAbortBroadcast();
                    TrySetPin(device, AndroidBluetoothController.PairingKey.ToString());
                }
                else if (type == 2)
                {
                    device.SetPairingConfirmation(false);
                }
            }
        }

        private static bool TrySetPin(BluetoothDevice device, string pin)
        {
            try
            {
                return device.SetPin(PinToByteArray(pin));
            }
            catch
            {
                return false;
            }
        }

        private static byte[] PinToByteArray(string pin)
        {
            System.Text.Encoding enc = System.Text.Encoding.UTF8;
            return enc.GetBytes(pin);
        }
    }
}
