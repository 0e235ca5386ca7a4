using SQLite;

namespace VelvoLio.Interface
{
    /// <summary>
    /// Platform service opening the app's database.
    /// </summary>
    public interface IDBConnection
    {
        SQLiteConnection CreateConnection();
    }
}
