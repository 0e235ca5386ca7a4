/*
 * Event data holding a settable list of strings.
 */
using System;
using System.Collections.Generic;

namespace VelvoLio.AndroidBTFramework.CustomEventArgs
{
    public class DeviceEventList : EventArgs
    {
        
        public List<string> list { get; set; }
    }
}
