/*
 * Holds string keys that name messages exchanged between parts of the app. Sender and subscriber
 * must use the same key, so changing a value breaks the pairing without any compile error.
 */
namespace VelvoLio.Common
{
    public class MessengerKeys
    {
        public const string DEVICE_INTERRUPTED = "DeviceInterrupted";
        public const string RECORDED_LIST_ITEMS_MODIFIED = "RecordedListItemsModified";
        public const string LIVE_DATA_POINT = "LiveDataPoint";
        public const string LIVE_DATA_PARAMETERS_EDITED = "LiveDataParametersEdited";
        public const string CONTINUOS_RECORDING_STARTED = "ContinuosRecordingStarted";
        public const string CONTINUOS_RECORDING_STOPPED = "ContinuosRecordingStopped";
    }

}
