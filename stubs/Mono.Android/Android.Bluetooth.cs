// Stand-in for Android.Bluetooth (BluetoothAdapter, BluetoothDevice, BluetoothSocket, Bond, State) and for
// Mono.Android's Stream.IsDataAvailable extension. The host puts devices in range with
// BluetoothAdapter.AddDeviceInRange; a device opens its RFCOMM link to the peer as a duplex Stream (Read blocks
// until bytes come and returns 0 once the peer has closed it). Broadcasts go out on the main loop, as on Android.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Java.Util;

namespace Android.Bluetooth
{
    public enum Bond
    {
        None = 10,
        Bonding = 11,
        Bonded = 12
    }

    public enum State
    {
        Disconnected = 0,
        Off = 10,
        TurningOn = 11,
        On = 12,
        TurningOff = 13
    }

    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";
        public const string ActionDiscoveryStarted = "android.bluetooth.adapter.action.DISCOVERY_STARTED";
        public const string ActionDiscoveryFinished = "android.bluetooth.adapter.action.DISCOVERY_FINISHED";
        public const string ActionStateChanged = "android.bluetooth.adapter.action.STATE_CHANGED";
        public const string ExtraState = "android.bluetooth.adapter.extra.STATE";
        public const string ExtraPreviousState = "android.bluetooth.adapter.extra.PREVIOUS_STATE";

        /// <summary>Time between the broadcasts of a discovery.</summary>
        private const int DiscoveryStepMillis = 100;

        private static readonly BluetoothAdapter defaultAdapter = new BluetoothAdapter();
        private readonly List<BluetoothDevice> devicesInRange = new List<BluetoothDevice>();
        internal readonly List<BluetoothSocket> connectedSockets = new List<BluetoothSocket>();
        private int discovery;

        public static BluetoothAdapter DefaultAdapter => defaultAdapter;

        public bool IsEnabled { get; private set; } = true;

        public bool IsDiscovering { get; private set; }

        public string Name => "Android";

        /// <summary>Stand-in only: a device comes in range (found by discovery, reachable by a socket).</summary>
        public static void AddDeviceInRange(BluetoothDevice device)
        {
            lock (defaultAdapter.devicesInRange)
            {
                defaultAdapter.devicesInRange.Add(device);
            }
        }

        /// <summary>Stand-in only: a device goes out of range; its open links drop.</summary>
        public static void RemoveDeviceFromRange(BluetoothDevice device)
        {
            lock (defaultAdapter.devicesInRange)
            {
                defaultAdapter.devicesInRange.Remove(device);
            }
            defaultAdapter.DropLinks(device);
        }

        internal bool IsInRange(BluetoothDevice device)
        {
            lock (devicesInRange)
            {
                return IsEnabled && devicesInRange.Contains(device);
            }
        }

        public bool StartDiscovery()
        {
            if (!IsEnabled)
            {
                return false;
            }
            CancelDiscovery();
            IsDiscovering = true;
            int session = ++discovery;
            BluetoothDevice[] devices;
            lock (devicesInRange)
            {
                devices = devicesInRange.ToArray();
            }
            Send(new Intent(ActionDiscoveryStarted));
            var handler = new Handler(Looper.MainLooper);
            for (int i = 0; i < devices.Length; i++)
            {
                var device = devices[i];
                handler.PostDelayed(() =>
                {
                    if (IsDiscovering && session == discovery)
                    {
                        Send(new Intent(BluetoothDevice.ActionFound).PutExtra(BluetoothDevice.ExtraDevice, device));
                    }
                }, (i + 1) * DiscoveryStepMillis);
            }
            handler.PostDelayed(() =>
            {
                if (session == discovery)
                {
                    CancelDiscovery();
                }
            }, (devices.Length + 1) * DiscoveryStepMillis);
            return true;
        }

        public bool CancelDiscovery()
        {
            if (IsDiscovering)
            {
                IsDiscovering = false;
                Send(new Intent(ActionDiscoveryFinished));
            }
            return true;
        }

        public bool Enable()
        {
            if (!IsEnabled)
            {
                SendState(State.Off, State.TurningOn);
                IsEnabled = true;
                SendState(State.TurningOn, State.On);
            }
            return true;
        }

        public bool Disable()
        {
            if (IsEnabled)
            {
                CancelDiscovery();
                SendState(State.On, State.TurningOff);
                IsEnabled = false;
                DropLinks(null);
                SendState(State.TurningOff, State.Off);
            }
            return true;
        }

        /// <summary>Drops the open links (of one device, or all) and sends ACL_DISCONNECTED for each device.</summary>
        private void DropLinks(BluetoothDevice device)
        {
            List<BluetoothSocket> dropped;
            lock (connectedSockets)
            {
                dropped = connectedSockets.Where(s => device == null || s.RemoteDevice == device).ToList();
            }
            foreach (var socket in dropped)
            {
                socket.Drop();
            }
            foreach (var lost in dropped.Select(s => s.RemoteDevice).Distinct())
            {
                Send(new Intent(BluetoothDevice.ActionAclDisconnected).PutExtra(BluetoothDevice.ExtraDevice, lost));
            }
        }

        private void SendState(State previous, State state)
        {
            Send(new Intent(ActionStateChanged).PutExtra(ExtraPreviousState, (int)previous).PutExtra(ExtraState, (int)state));
        }

        internal static void Send(Intent intent)
        {
            Application.Context.SendBroadcast(intent);
        }
    }

    public sealed class BluetoothDevice : Java.Lang.Object, IParcelable
    {
        public const string ActionFound = "android.bluetooth.device.action.FOUND";
        public const string ActionBondStateChanged = "android.bluetooth.device.action.BOND_STATE_CHANGED";
        public const string ActionPairingRequest = "android.bluetooth.device.action.PAIRING_REQUEST";
        public const string ActionAclDisconnected = "android.bluetooth.device.action.ACL_DISCONNECTED";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";
        public const string ExtraBondState = "android.bluetooth.device.extra.BOND_STATE";
        public const string ExtraPreviousBondState = "android.bluetooth.device.extra.PREVIOUS_BOND_STATE";
        public const string ExtraPairingVariant = "android.bluetooth.device.extra.PAIRING_VARIANT";

        /// <summary>PAIRING_VARIANT_PIN: the pairing asks for a PIN (SetPin).</summary>
        private const int PairingVariantPin = 0;

        private readonly Func<Stream> openLink;

        /// <summary>Stand-in only: a remote device; openLink opens its RFCOMM link as a duplex stream.</summary>
        public BluetoothDevice(string name, string address, Bond bondState, Func<Stream> openLink)
        {
            Name = name;
            Address = address;
            BondState = bondState;
            this.openLink = openLink;
        }

        public string Name { get; }

        public string Address { get; }

        public Bond BondState { get; private set; }

        public bool CreateBond()
        {
            if (BondState != Bond.None || !BluetoothAdapter.DefaultAdapter.IsInRange(this))
            {
                return false;
            }
            SetBondState(Bond.Bonding);
            BluetoothAdapter.Send(new Intent(ActionPairingRequest).PutExtra(ExtraDevice, this).PutExtra(ExtraPairingVariant, PairingVariantPin));
            return true;
        }

        public bool SetPin(byte[] pin)
        {
            if (BondState != Bond.Bonding || pin == null || pin.Length == 0)
            {
                return false;
            }
            SetBondState(Bond.Bonded);
            return true;
        }

        public bool SetPairingConfirmation(bool confirm)
        {
            if (BondState != Bond.Bonding)
            {
                return false;
            }
            SetBondState(confirm ? Bond.Bonded : Bond.None);
            return true;
        }

        public BluetoothSocket CreateRfcommSocketToServiceRecord(UUID uuid)
        {
            return new BluetoothSocket(this);
        }

        internal Stream OpenLink()
        {
            return openLink();
        }

        private void SetBondState(Bond state)
        {
            var previous = BondState;
            BondState = state;
            BluetoothAdapter.Send(new Intent(ActionBondStateChanged).PutExtra(ExtraDevice, this)
                .PutExtra(ExtraPreviousBondState, (int)previous).PutExtra(ExtraBondState, (int)state));
        }
    }

    public sealed class BluetoothSocket : Java.Lang.Object
    {
        private readonly Queue<byte> received = new Queue<byte>();
        private Stream link;
        private bool closed;

        internal BluetoothSocket(BluetoothDevice device)
        {
            RemoteDevice = device;
            InputStream = new LinkStream(this, true);
            OutputStream = new LinkStream(this, false);
        }

        public BluetoothDevice RemoteDevice { get; }

        public Stream InputStream { get; }

        public Stream OutputStream { get; }

        public bool IsConnected
        {
            get
            {
                lock (received)
                {
                    return link != null;
                }
            }
        }

        /// <summary>Opens the link (blocking); throws Java.IO.IOException if the adapter is off or the device out of range.</summary>
        public void Connect()
        {
            if (closed)
            {
                throw new Java.IO.IOException("socket closed");
            }
            if (!BluetoothAdapter.DefaultAdapter.IsInRange(RemoteDevice))
            {
                throw new Java.IO.IOException("read failed, socket might closed or timeout, read ret: -1");
            }
            Stream opened;
            try
            {
                opened = RemoteDevice.OpenLink();
            }
            catch (Exception e)
            {
                throw new Java.IO.IOException(e.Message);
            }
            lock (received)
            {
                link = opened;
                received.Clear();
            }
            lock (BluetoothAdapter.DefaultAdapter.connectedSockets)
            {
                BluetoothAdapter.DefaultAdapter.connectedSockets.Add(this);
            }
            new Thread(() => Receive(opened)) { IsBackground = true, Name = "RFCOMM " + RemoteDevice.Address }.Start();
        }

        public void Close()
        {
            closed = true;
            Drop();
        }

        protected override void Dispose(bool disposing)
        {
            Close();
        }

        /// <summary>The link is lost: it is closed and later reads and writes throw.</summary>
        internal void Drop()
        {
            Stream old;
            lock (received)
            {
                old = link;
                link = null;
                Monitor.PulseAll(received);
            }
            lock (BluetoothAdapter.DefaultAdapter.connectedSockets)
            {
                BluetoothAdapter.DefaultAdapter.connectedSockets.Remove(this);
            }
            old?.Dispose();
        }

        /// <summary>Moves what the peer sends into the receive buffer, until the link ends.</summary>
        private void Receive(Stream from)
        {
            var buffer = new byte[4096];
            try
            {
                int n;
                while ((n = from.Read(buffer, 0, buffer.Length)) > 0)
                {
                    lock (received)
                    {
                        if (link != from)
                        {
                            return;
                        }
                        for (int i = 0; i < n; i++)
                        {
                            received.Enqueue(buffer[i]);
                        }
                        Monitor.PulseAll(received);
                    }
                }
            }
            catch (Exception)
            {
            }
            lock (received)
            {
                if (link != from)
                {
                    return;
                }
            }
            // The peer closed the link.
            Drop();
            BluetoothAdapter.Send(new Intent(BluetoothDevice.ActionAclDisconnected).PutExtra(BluetoothDevice.ExtraDevice, RemoteDevice));
        }

        internal int Available
        {
            get
            {
                lock (received)
                {
                    return received.Count;
                }
            }
        }

        /// <summary>Blocks until bytes have come; throws once the link is gone and nothing is left.</summary>
        internal int Read(byte[] buffer, int offset, int count)
        {
            lock (received)
            {
                while (received.Count == 0)
                {
                    if (link == null)
                    {
                        throw new Java.IO.IOException("socket closed");
                    }
                    Monitor.Wait(received);
                }
                int n = Math.Min(count, received.Count);
                for (int i = 0; i < n; i++)
                {
                    buffer[offset + i] = received.Dequeue();
                }
                return n;
            }
        }

        internal void Write(byte[] buffer, int offset, int count)
        {
            Stream to;
            lock (received)
            {
                to = link;
            }
            if (to == null)
            {
                throw new Java.IO.IOException("Broken pipe");
            }
            try
            {
                to.Write(buffer, offset, count);
                to.Flush();
            }
            catch (Exception e)
            {
                throw new Java.IO.IOException(e.Message);
            }
        }

        internal sealed class LinkStream : Stream
        {
            private readonly BluetoothSocket socket;
            private readonly bool input;

            public LinkStream(BluetoothSocket socket, bool input)
            {
                this.socket = socket;
                this.input = input;
            }

            internal int Available => socket.Available;

            public override bool CanRead => input;

            public override bool CanSeek => false;

            public override bool CanWrite => !input;

            public override long Length => throw new NotSupportedException();

            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

            public override void Flush()
            {
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                return socket.Read(buffer, offset, count);
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                socket.Write(buffer, offset, count);
            }

            public override long Seek(long offset, SeekOrigin origin)
            {
                throw new NotSupportedException();
            }

            public override void SetLength(long value)
            {
                throw new NotSupportedException();
            }
        }
    }
}

namespace System.IO
{
    public static class AndroidExtensions
    {
        /// <summary>True while bytes are ready to read (for a socket's InputStream: received and not yet read).</summary>
        public static bool IsDataAvailable(this Stream stream)
        {
            return stream is Android.Bluetooth.BluetoothSocket.LinkStream link ? link.Available > 0 : stream.CanSeek && stream.Position < stream.Length;
        }
    }
}
