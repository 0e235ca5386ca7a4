/*
 * Event data carrying one Java UUID, given at construction and exposed read-only.
 */
using System;

using Android.Bluetooth;
using Java.Util;

namespace VelvoLio.AndroidBTFramework.CustomEventArgs
{
    public class UUIDFetchedEventArgs : EventArgs
    {
        private UUID uuid;

        public UUIDFetchedEventArgs(UUID uuid)
        {
            this.uuid = uuid;
        }
       

        public UUID UUID
        {
            get { return uuid; }
        }
    }
}
