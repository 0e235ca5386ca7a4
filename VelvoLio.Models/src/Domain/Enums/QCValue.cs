/*
 * Six distinct values (0 to 5) plus aliases that share them; for example Low, BadQCScore and Error
 * all equal Bad (0), so they cannot be told apart once stored.
 */
namespace VelvoLio.Models.Domain.Enums
{
    public enum QCValue
    {
        Bad = 0,
        OK = 1,
        Good = 2,
        Unknown = 3,
        Warning = 4,
        Invalid = 5,
        Low = Bad,
        Medium = OK,
        High = Good,
        BadQCScore = Bad,
        OkQCScore = OK,
        GreatQCScore = Good,
        Error = Bad,
        Attention = OK,
        None = Unknown
    }
}
