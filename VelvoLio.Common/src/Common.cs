using System;

namespace VelvoLio.Common
{
    public static class Common
    {
        public static string GetNewLiveRecordingFileName()
        {
            // Uses local time. The prefix and extension repeat BRALEVO_MOBILE_MEASUREMENT_FILE_EXPORT
            // and CSV_EXTENSION as literals rather than using those constants.
            return "Bralevo Measurement File Export - " + DateTime.Now.ToString("ddMMyyyyhhmmss") + ".csv";
        }

    }

}
