/*
 * Event data carrying one string, which only the constructor sets.
 */
using System;

using Android.Bluetooth;

namespace VelvoLio.AndroidBTFramework.CustomEventArgs
{
    public class StreamReadEventArgs : EventArgs
    {
        public string Data { get; private set; }

        public StreamReadEventArgs(string Data)
        {
            this.Data = Data;
        }
    }

}
