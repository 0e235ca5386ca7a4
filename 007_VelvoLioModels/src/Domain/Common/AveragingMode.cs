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
        Unknown = 4
    }
}
