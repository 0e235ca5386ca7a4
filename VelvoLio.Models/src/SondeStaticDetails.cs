using System.Collections.Generic;

namespace VelvoLio.Models
{
    /// <summary>
    /// Log of the bytes exchanged with the sonde, with running byte counts.
    /// </summary>
    public static class SondeStaticDetails
    {
        public static List<string> SondeCommLogList { get; } = new List<string>();
        public static int RcvdPktCounter { get; set; }
        public static int SndPktCounter { get; set; }
    }
}
