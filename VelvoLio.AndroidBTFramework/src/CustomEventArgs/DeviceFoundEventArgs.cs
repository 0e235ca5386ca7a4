/*
 * Carries one found device; Rec_DeviceFound discards the event when Device or its Name is null.
 */
using System;

using Android.Bluetooth;

namespace VelvoLio.AndroidBTFramework.CustomEventArgs
{
    public class DeviceFoundEventArgs : EventArgs
    {
        private BluetoothDevice device;

        public DeviceFoundEventArgs(BluetoothDevice Device)
        {
            device = Device;
        }

        public BluetoothDevice Device
        {
            get { return device; }
        }
    }

}
