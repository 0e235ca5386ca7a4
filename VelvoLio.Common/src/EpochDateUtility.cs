/*
 * Converts a DateTime to the whole number of seconds since the Unix epoch.
 */
using System;

namespace VelvoLio.Common
{
    public static class EpochDateUtility
    {
        public static DateTime GetEpochDate()
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        }

        /// <summary>
        /// Subtract ignores DateTimeKind, so pass UTC. The cast truncates toward zero, so 90.9
        /// seconds gives 90, and times before the epoch give negative values.
        /// </summary>
        public static long GetElapsedSecondsFromEpoch(DateTime datetime)
        {
            return (long)datetime.Subtract(GetEpochDate()).TotalSeconds;
        }
    }
}
