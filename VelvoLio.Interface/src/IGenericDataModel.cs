namespace VelvoLio.Interface
{
    public interface IGenericDataModel
    {
        object Response { get; }
    }
}
