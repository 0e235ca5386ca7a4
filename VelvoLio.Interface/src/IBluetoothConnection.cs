using System;
using System.Threading.Tasks;

namespace VelvoLio.Interface
{
    /// <summary>
    /// The platform's Bluetooth link: scan, pair, connect, and one request with its reply.
    /// </summary>
    public interface IBluetoothConnection
    {
        bool IsBluetoothOn { get; }
        bool IsBluetoothHardwareAvailable { get; }
        string DeviceIdentifier { get; }
        Task<bool> TurnOnBluetooth(string deviceIdentifier = null);
        void ScanAndGetDevices(EventHandler deviceListEventHandler, string deviceIdentifier = null, int? pairingKey = null);
        void CancelScan();
        void PairBuetoothDevice(int index);
        Task<bool> ConnectBTDevice(int index, EventHandler BluetoothTurnOffEventHandler);
        byte[] PerformReadCall(byte[] request, int delayInMiliseconds);
        byte[] PerformReadCallForSondeFile(byte[] request, int delayInMiliseconds);
        void Disconnect();
    }
}
