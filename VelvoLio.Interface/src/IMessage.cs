namespace VelvoLio.Interface
{
    /// <summary>
    /// Platform service showing a short message.
    /// </summary>
    public interface IMessage
    {
        void ShowToastMessage(string message);
    }
}
