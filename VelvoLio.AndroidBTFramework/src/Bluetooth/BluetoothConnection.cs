/*
 * Sends requests and gathers replies over the socket in AndroidBluetoothController's static
 * btSocket field, which this class never creates or replaces. Write sends a request and keeps it
 * in requestPacket. The controller then calls Read, which drains only what has already arrived, or
 * ReadForImportSondeFile, which polls for more data and stops once the collected length matches
 * the length field. ReadForImportSondeFile accepts a reply only when its bytes 17 to 20 equal
 * those of the kept request, so Write must come first on the same instance.
 */
using Android.Bluetooth;
using VelvoLio.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using VelvoLio.AndroidBTFramework.Controller;

namespace VelvoLio.AndroidBTFramework.Bluetooth
{
    public class BluetoothConnection : IConnection
    {
        public BluetoothConnection()
        {
        }
        /// <summary>
        /// Reads the shared static socket, so it reflects whichever socket the controller last
        /// connected and expects that socket to be set.
        /// </summary>
        public bool IsConnected => AndroidBluetoothController.btSocket.IsConnected;

        /// <summary>
        /// Last request given to Write; IsValidPacket takes bytes 17 to 20 of it as the value a
        /// reply must echo.
        /// </summary>
        byte[] requestPacket;

        /// <summary>
        /// Only reconnects the controller's existing socket when it reports not connected; no new
        /// socket is opened, so ConnectBTDevice must have created one.
        /// </summary>
        public void Connect()
        {
            if(AndroidBluetoothController.btSocket == null || !AndroidBluetoothController.btSocket.IsConnected)
            {
                AndroidBluetoothController.btSocket.Connect();
            }
            
        }

        /// <summary>
        /// Closes and disposes the shared socket but leaves the static field pointing at it; only
        /// the controller's Disconnect clears that field.
        /// </summary>
        public void Disconnect()
        {
            if (AndroidBluetoothController.btSocket != null)
            {
                AndroidBluetoothController.btSocket.Close();
                AndroidBluetoothController.btSocket.Dispose();
            }
                
        }

        public void Dispose()
        {
            Disconnect();
        }

        /// <summary>
        /// Reads 1024-byte blocks until IsPacketComplete sees a known length, the stream reports no
        /// data, or a read throws. It returns the bytes only if IsValidPacket accepts them,
        /// otherwise null. Between blocks it waits again, so a reply split by pauses of up to about
        /// one second is still joined.
        /// </summary>
        public byte[] ReadForImportSondeFile()
        {
            System.Collections.Generic.List<byte> data = new System.Collections.Generic.List<byte>();
            if (AndroidBluetoothController.btSocket != null)
            {
                if (!WaitTillDataAvailable())
                {
                    return null;
                }
                while (true)
                {
                    if (AndroidBluetoothController.btSocket == null || AndroidBluetoothController.btSocket.InputStream == null || !AndroidBluetoothController.btSocket.InputStream.CanRead || !AndroidBluetoothController.btSocket.InputStream.IsDataAvailable())
                    {
                        break;
                    }
                    try
                    {
                        byte[] buffer = new byte[1024];
                        byte[] newArr = null;

                        var bytesRead = AndroidBluetoothController.btSocket.InputStream.Read(buffer, 0, buffer.Length);

                        //Code to read below extra null bytes from end of packet is required since 1024 bytes are allocated everytime but complete packet is not being read. Remaining bytes shows null.
                        newArr = new byte[bytesRead];
                        Array.Copy(buffer, newArr, bytesRead);

                        data.AddRange(newArr);

                        if (IsPacketComplete(data))
                        {
                            break;
                        }
                        else if (!WaitTillDataAvailable())
                        {
                            if (IsValidPacket(data))
                            {
                                return data.ToArray();
                            }
                            else
                            {
                                return null;
                            }
                        }
                    }
                    catch
                    {
                        // A failing read ends collection, and the bytes gathered so far still go
                        // through IsValidPacket below.
                        break;
                    }
                }
            }
            if (IsValidPacket(data))
            {
                return data.ToArray();
            }
            return null;
        }
        /// <summary>
        /// Polls up to 20 times and sleeps 50 ms whenever no data is waiting, so it gives up after
        /// about 20 × 50 ms = 1 s. If the socket or its stream is null, no sleep happens and all 20
        /// passes end at once with false.
        /// </summary>
        private bool WaitTillDataAvailable()
        {
            for (int i = 0; i < 20; i++)
            {
                if (AndroidBluetoothController.btSocket != null && AndroidBluetoothController.btSocket.InputStream != null)
                {
                    if (!AndroidBluetoothController.btSocket.InputStream.CanRead || !AndroidBluetoothController.btSocket.InputStream.IsDataAvailable())
                    {
                        System.Threading.Thread.Sleep(50);
                    }
                    else
                    {
                        return true;
                    }
                }

            }
            return false;
        }

        /// <summary>
        /// Drains all available data and returns every chunk read, joined in order, so a reply
        /// split across reads comes back whole.
        /// </summary>
        public byte[] Read()
        {
            byte[] buffer = new byte[1024];
            byte[] newArr = null;
            if (AndroidBluetoothController.btSocket != null)
            {
                while (true)
                {
                    // Stops as soon as the stream reports no data, without waiting, so bytes still
                    // in flight are left for a later call.
                    if (!AndroidBluetoothController.btSocket.InputStream.CanRead || !AndroidBluetoothController.btSocket.InputStream.IsDataAvailable())
                    {
                        break;
                    }
                    try
                    {
                        var bytesRead = AndroidBluetoothController.btSocket.InputStream.Read(buffer, 0, buffer.Length);

                        //Code to read below extra null bytes from end of packet is required since 1024 bytes are allocated everytime but complete packet is not being read. Remaining bytes shows null.
                        byte[] chunk = new byte[bytesRead];
                        Array.Copy(buffer, chunk, bytesRead);
                        newArr = newArr == null ? chunk : newArr.Concat(chunk).ToArray();

                    }
                    catch
                    {
                        break;
                    }
                }
            }
            return newArr;
        }

        public void Write(byte[] bytes)
        {
            if (AndroidBluetoothController.btSocket != null)
            {
                requestPacket = bytes;
                AndroidBluetoothController.btSocket.OutputStream.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// Treats bytes 15 and 16 as a length field and accepts three pairs, each total being the
        /// field plus 19: field 4 with 23 bytes, 504 with 523 and 1004 with 1023. Any other pair,
        /// or fewer than 18 bytes, returns false so the caller keeps reading.
        /// </summary>
        private bool IsPacketComplete(List<byte> data)
        {
            if (data is not null && data.Count > 17)
            {
                ushort byteValue = new byte[2] { data[15], data[16] }.ToUShortFromBigEndian();
                if (byteValue == 4 && data.Count == 23)
                {
                    return true;
                }
                if (byteValue == 1004 && data.Count == 1023)
                {
                    return true;
                }
                if (byteValue == 504 && data.Count == 523)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Accepts a reply of at least 23 bytes whose bytes 17 to 20, read as an int, equal the
        /// same four bytes of the last request given to Write.
        /// </summary>
        private bool IsValidPacket(List<byte> data)
        {
            //127    -  Read Live Record      = 23
            //511    -  Read Event Log Block  = 523
            //1003   -  Read Record Block     = 1023
            //1020   -  File Transfer         = 1023

            int expectedLength = 23; //127 default since it is live data

            if (data is null || data.Count < expectedLength)
            {
                return false;
            }

            ushort dataLengthInBytes = new byte[2] { data[15], data[16] }.ToUShortFromBigEndian();

            int programmedCRC = requestPacket.Skip(17).Take(4).ToIntFromBigEndian();

            if (data.Skip(17).Take(4).ToIntFromBigEndian() == programmedCRC)
            {
                return true;
            }
            return false;
        }
    }
}
