namespace VelvoLio.Models.Domain.Common
{
     /// <summary>
     /// Reading mode stored as a byte; Unknown is 4, not zero.
     /// </summary>
     public enum AveragingMode : byte
    {
        Default = 0,
        Accelerated = 1,
        Rapid = 2,
        Custom = 3,
        Unknown = 4,
        // Averaging modes of a logged file's site record (bytes 0 to 3 there).
        SampleAndHold = 5,
        MaxMin = 6,
        AverageMinMax = 7,
        Median = 8,
        Invalid = Unknown,
        // Sonde setting replies "0", "1" and "3"; the number is the byte written back.
        None = Default,
        Noisy = Accelerated,
        Quiet = Custom
    }
}
