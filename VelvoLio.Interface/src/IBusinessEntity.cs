namespace VelvoLio.Interface
{
    /// <summary>
    /// Marks a model stored as a database row.
    /// </summary>
    public interface IBusinessEntity
    {
    }
}
