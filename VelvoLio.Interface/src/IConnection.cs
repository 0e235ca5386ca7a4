using System;

namespace VelvoLio.Interface
{
    /// <summary>
    /// An open link to a device that requests are written to and replies read from.
    /// </summary>
    public interface IConnection : IDisposable
    {
        bool IsConnected { get; }
        void Connect();
        void Disconnect();
        byte[] Read();
        byte[] ReadForImportSondeFile();
        void Write(byte[] bytes);
    }
}
