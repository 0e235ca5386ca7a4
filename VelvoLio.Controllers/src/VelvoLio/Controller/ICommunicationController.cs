/*
 * Declares the Bluetooth communication surface: hardware and radio state, scanning, pairing and
 * connecting to devices by index, sending requests whose replies go to a caller's event handler,
 * and the addresses and status of the current connection.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelvoLio.Common;
using VelvoLio.Models.Domain.Common;

namespace VelvoLio.Controller
{
    public interface ICommunicationController
    {
        bool IsBluetoothHardwareAvailable { get; }

        bool IsBluetoothOn { get; }

        void CancelScan();

        Task<bool> ConnectToTALRARELDevice(int index);

        /// <summary>
        /// By default there is no explicit destination, command type 0 and a waiting time of 500;
        /// the sonde settings code passes every argument, with an empty data list for reads.
        /// </summary>
        void CreateAndSendRequest<T>(int variable, int[] deviceMeasurement, List<byte> data, EventHandler functionalityEvent, byte[] destinationAddress = null, int commandType = 0, int responseWaitingTime = 500);

        void DisconnectDevice();

        string GetAllTALRARELDevices(EventHandler DeviceDiscoveryEvent);

        string PairSelectedTALRARELDevice(int selectedItem);

        Task<string> TurnOnBluetooth();

        HardwareType RootDeviceType { get; set; }

        byte[] SondeAddress { get; set; }

        byte[] RootDeviceAddress { get; set; }

        CommunicationStatus CurrentCommunicationStatus { get; set; }
    }
}
