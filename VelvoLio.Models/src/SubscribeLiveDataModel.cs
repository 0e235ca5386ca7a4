/*
 * Pairs a live data event handler with the kind of live data it receives.
 */
using System;

namespace VelvoLio.Models
{
    public class SubscribeLiveDataModel
    {
        public EventHandler LiveDataEvent { get; set; }
        public LiveDataType EventType { get; set; }
    }
}
