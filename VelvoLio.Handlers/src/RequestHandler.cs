/*
 * Builds one outgoing frame in this order: sync and type bytes, a sequence number, the destination
 * address and a 4-byte source address, a read/write flag, two measurement bytes, the variable
 * number, a 2-byte data length, the data, and finally a CRC over everything before it. Each call
 * advances SequenceHandler's shared counter. It then registers the finished frame with
 * EventController under its variable number and sequence, together with the caller's event and
 * data type.
 */
using System;
using System.Collections.Generic;
using VelvoLio.Common;
using VelvoLio.Models.ResponseModels;
using VelvoLio.Parser;

namespace VelvoLio.Handlers
{
	public class RequestHandler
	{
        public const byte Sync = 0x7E;
        public const byte Type = 0x02;

        /// <summary>
        /// These offsets assume a 4-byte destination: 3 header bytes + 4 + 4 = 11, then 4 command
        /// bytes reach the size at 15 and the data at 17.
        /// </summary>
        public const int CommandCodeIndex = 11;
        public const int CommandCodeLength = 4;

        public const int DataSizeIndex = 15;
        public const int DataSizeLength = 2;

        public const int DataIndex = 17;

        public const int CrcLength = 2; // ByteCount for the CRC.

        private static readonly byte[] _sourceAddress = 0x20000000u.ToBytesBigEndian();

        private static RequestHandler instance = null;

        public static RequestHandler Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RequestHandler();
                }

                return instance;
            }
        }

        public byte[] GetRequestBytes(int commandType, int variable, int[] deviceMeasurement, List<byte> data, EventHandler functionalityEvent, Type dataType, byte[] destinationAddress = null)
        {
            // Variable 201 is always sent with the write flag, whatever commandType the caller
            // passed.
            if (variable == 201) commandType = 1;
            var sequence = SequenceHandler.Instance.NextSequence();
            var readOrWrite = commandType == 0 ? (byte)0x20 : (byte)0x30;
            var variableNumber = (byte)variable;
            var requestBytes = new List<byte> { Sync, Type, sequence };
            if (destinationAddress != null)
            {
                requestBytes.AddRange(destinationAddress);
            }
            else
            {
                requestBytes.AddRange(AddressHandler.Instance.DestinationAddress);
            }
            requestBytes.AddRange(_sourceAddress);
            requestBytes.Add(readOrWrite);
            if (deviceMeasurement == null || deviceMeasurement.Length==0)
            {
                requestBytes.Add(0);
                requestBytes.Add(0);
            }
            else
            {
                // Only the first two entries are used, each cut to its low byte; for example, 300
                // becomes 44.
                requestBytes.Add((byte)(deviceMeasurement[0]));
                requestBytes.Add((byte)(deviceMeasurement[1]));
            }
            requestBytes.Add(variableNumber);
            requestBytes.AddRange(((ushort)data.Count).ToBytesBigEndian());
            if (data.Count > 0)
            {
                requestBytes.AddRange(data);
            }
            // The CRC covers every byte from Sync through the data and is appended last.
            var crc = CalculateCrc.Instance.Calculate(requestBytes.ToArray());
            requestBytes.AddRange(crc);
            EventController.Instance.SubscribeEvent(variableNumber, sequence, functionalityEvent, dataType, requestBytes.ToArray());
            return requestBytes.ToArray();
        }
    }
}
