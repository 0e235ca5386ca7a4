/*
 * Carries a device with its bond state before and after a change; the controller's
 * Rec_BondStateChanged reads only Device and NewState.
 */
using System;

using Android.Bluetooth;

namespace VelvoLio.AndroidBTFramework.CustomEventArgs
{
    public class BondStateChangedEventArgs : EventArgs
    {
        private BluetoothDevice device;
        private Bond          oldState;
        private Bond          newState;

        /// <summary>
        /// All three values are fixed at construction and exposed through getters only.
        /// </summary>
        public BondStateChangedEventArgs(BluetoothDevice Device, Bond OldState, Bond NewState)
        {
            device   = Device;
            oldState = OldState;
            newState = NewState;
        }


        public BluetoothDevice Device
        {
            get { return device; }
        }

        public Bond OldState
        {
            get { return oldState; }
        }

        public Bond NewState
        {
            get { return newState; }
        }
    }
}
