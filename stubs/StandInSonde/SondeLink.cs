// Stand-in for the sonde's end of the RFCOMM link: a duplex stream handed to the stand-in Bluetooth socket. What the
// app writes is split into frames (7E, header, big-endian data size, data, CRC); each frame is answered at once, in
// order, and the whole reply is then ready to read. Read blocks until bytes come and returns 0 once the link is closed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace StandInSonde
{
    internal sealed class SondeLink : Stream
    {
        private const int HeaderLength = 17;
        private const int CrcLength = 2;

        private readonly Sonde sonde;
        private readonly List<byte> received = new List<byte>();
        private readonly Queue<byte> replies = new Queue<byte>();
        private bool closed;

        internal SondeLink(Sonde sonde)
        {
            this.sonde = sonde;
        }

        public override bool CanRead => true;

        public override bool CanSeek => false;

        public override bool CanWrite => true;

        public override long Length => throw new NotSupportedException();

        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public override int Read(byte[] buffer, int offset, int count)
        {
            lock (replies)
            {
                while (replies.Count == 0 && !closed)
                {
                    Monitor.Wait(replies);
                }
                int n = Math.Min(count, replies.Count);
                for (int i = 0; i < n; i++)
                {
                    buffer[offset + i] = replies.Dequeue();
                }
                return n;
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            lock (received)
            {
                if (closed)
                {
                    throw new IOException("The link is closed.");
                }
                received.AddRange(buffer.Skip(offset).Take(count));
                byte[] frame;
                while ((frame = NextFrame()) != null)
                {
                    var reply = sonde.Answer(frame);
                    lock (replies)
                    {
                        foreach (var b in reply)
                        {
                            replies.Enqueue(b);
                        }
                        Monitor.PulseAll(replies);
                    }
                }
            }
        }

        /// <summary>The next whole frame received (bytes before a sync byte are dropped), or null.</summary>
        private byte[] NextFrame()
        {
            int start = received.IndexOf(0x7E);
            received.RemoveRange(0, start < 0 ? received.Count : start);
            if (received.Count < HeaderLength)
            {
                return null;
            }
            int length = HeaderLength + (received[15] << 8 | received[16]) + CrcLength;
            if (received.Count < length)
            {
                return null;
            }
            var frame = received.GetRange(0, length).ToArray();
            received.RemoveRange(0, length);
            return frame;
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            lock (replies)
            {
                closed = true;
                Monitor.PulseAll(replies);
            }
            base.Dispose(disposing);
        }
    }
}
