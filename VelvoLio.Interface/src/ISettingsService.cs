namespace VelvoLio.Interface
{
    /// <summary>
    /// Platform service for device settings.
    /// </summary>
    public interface ISettingsService
    {
        bool IsGpsRunning();
        void EnableGPSsetting();
        bool IsMemoryAvailable(int fileSize);
    }
}
