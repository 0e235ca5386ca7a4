/*
 * Converts int, uint, short, ushort and float values to and from byte arrays in a fixed byte
 * order, whatever the host's own order is. Writing takes the host-order bytes from
 * BitConverter.GetBytes and passes them through AsBigEndian or AsLittleEndian, which reverse the
 * array only when the host order differs from the target. Reading first turns the sequence into an
 * array. The AsMachineEndianness helpers then reverse it if needed, and BitConverter decodes from
 * offset 0. Each of the four private helpers returns the very array it was given when no swap is
 * needed, and otherwise a new reversed array. IsEqual compares arrays byte by byte.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VelvoLio.Common
{
    public static class ByteExtensions
    {
        /// <summary>
        /// On a big-endian host this returns the caller's own array. On a little-endian host it
        /// returns a new reversed array. Callers therefore cannot count on receiving a separate
        /// copy.
        /// </summary>
        static byte[] AsBigEndian(this byte[] bytes)
        {
            if (!BitConverter.IsLittleEndian)
            {
                return bytes;
            }

            return bytes.Reverse().ToArray();
        }

        static byte[] AsLittleEndian(this byte[] bytes)
        {
            if (BitConverter.IsLittleEndian)
            {
                return bytes;
            }

            return bytes.Reverse().ToArray();
        }

        /// <summary>
        /// Bytes stored most significant first are reversed on a little-endian host so that
        /// BitConverter reads them correctly. For example, {0x00,0x00,0x01,0x02} becomes
        /// {0x02,0x01,0x00,0x00}, which ToInt32 reads as 258.
        /// </summary>
        static byte[] AsMachineEndiannessFromBigEndian(this byte[] bytes)
        {
            if (!BitConverter.IsLittleEndian)
            {
                return bytes;
            }

            return bytes.Reverse().ToArray();
        }

        /// <summary>
        /// This is the mirror of the big-endian helper. Little-endian input is used as is on a
        /// little-endian host and reversed only on a big-endian one.
        /// </summary>
        static byte[] AsMachineEndiannessFromLittleEndian(this byte[] bytes)
        {
            if (BitConverter.IsLittleEndian)
            {
                return bytes;
            }

            return bytes.Reverse().ToArray();
        }

        #region Int32 extensions

        public static byte[] ToBytesBigEndian(this int source)
        {
            // On a little-endian host GetBytes(258) gives {0x02,0x01,0x00,0x00}, which is reversed
            // to {0x00,0x00,0x01,0x02}.
            return BitConverter.GetBytes(source).AsBigEndian();
        }


        public static byte[] ToBytesLittleEndian(this int source)
        {
            return BitConverter.GetBytes(source).AsLittleEndian();
        }

        public static int ToIntFromBigEndian(this IEnumerable<byte> source)
        {
            // The whole sequence is reversed, not just its first four bytes. The input should
            // therefore hold exactly four bytes: longer input is decoded differently depending on
            // host order, and shorter input makes BitConverter throw.
            return BitConverter.ToInt32(source.ToArray().AsMachineEndiannessFromBigEndian(), 0);

        }

        public static int ToIntFromLittleEndian(this IEnumerable<byte> source)
        {
            // On a little-endian host nothing is reversed, so any bytes after the first four are
            // ignored.
            return BitConverter.ToInt32(source.ToArray().AsMachineEndiannessFromLittleEndian(), 0);
        }

        #endregion

        #region UInt32 extensions

        public static byte[] ToBytesBigEndian(this uint source)
        {
            return BitConverter.GetBytes(source).AsBigEndian();
        }


        public static byte[] ToBytesLittleEndian(this uint source)
        {
            return BitConverter.GetBytes(source).AsLittleEndian();
        }

        public static uint ToUintFromBigEndian(this IEnumerable<byte> source)
        {
            return BitConverter.ToUInt32(source.ToArray().AsMachineEndiannessFromBigEndian(), 0);
        }

        public static uint ToUintFromLittleEndian(this IEnumerable<byte> source)
        {
            return BitConverter.ToUInt32(source.ToArray().AsMachineEndiannessFromLittleEndian(), 0);
        }

        #endregion

        #region Short extensions

        public static byte[] ToBytesBigEndian(this short source)
        {
            return BitConverter.GetBytes(source).AsBigEndian();
        }


        public static byte[] ToBytesLittleEndian(this short source)
        {
            return BitConverter.GetBytes(source).AsLittleEndian();
        }

        public static short ToShortFromBigEndian(this IEnumerable<byte> source)
        {
            return BitConverter.ToInt16(source.ToArray().AsMachineEndiannessFromBigEndian(), 0);
        }

        /// <summary>
        /// This returns the same result as ToUshortFromBigEndian, whose name differs only in letter
        /// case. Both read two bytes.
        /// </summary>
        public static ushort ToUShortFromBigEndian(this IEnumerable<byte> source)
        {
            return BitConverter.ToUInt16(source.ToArray().AsMachineEndiannessFromBigEndian(), 0);
        }

        public static short ToShortFromLittleEndian(this IEnumerable<byte> source)
        {
            return BitConverter.ToInt16(source.ToArray().AsMachineEndiannessFromLittleEndian(), 0);
        }

        #endregion

        #region UShort extensions

        public static byte[] ToBytesBigEndian(this ushort source)
        {
            return BitConverter.GetBytes(source).AsBigEndian();
        }


        public static byte[] ToBytesLittleEndian(this ushort source)
        {
            return BitConverter.GetBytes(source).AsLittleEndian();
        }

        /// <summary>
        /// Converts 2 big endian bytes to ushort
        /// </summary>
        /// <param name="source">source bytes</param>
        /// <returns>ushort value</returns>
        public static ushort ToUshortFromBigEndian(this IEnumerable<byte> source)
        {
            return BitConverter.ToUInt16(source.ToArray().AsMachineEndiannessFromBigEndian(), 0);
        }

        /// <summary>
        /// Converts 2 little endian bytes to ushort
        /// </summary>
        /// <param name="source">source bytes</param>
        /// <returns>ushort value</returns>
        public static ushort ToUshortFromLittleEndian(this IEnumerable<byte> source)
        {
            return BitConverter.ToUInt16(source.ToArray().AsMachineEndiannessFromLittleEndian(), 0);
        }

        #endregion

        #region float extensions

        public static byte[] ToBytesBigEndian(this float source)
        {
            return BitConverter.GetBytes(source).AsBigEndian();
        }


        public static byte[] ToBytesLittleEndian(this float source)
        {
            return BitConverter.GetBytes(source).AsLittleEndian();
        }

        public static float ToFloatFromBigEndian(this IEnumerable<byte> source)
        {
            // The four bytes are read as IEEE 754 bits, with no numeric conversion. For example,
            // big-endian {0x3F,0x80,0x00,0x00} gives 1.0f.
            return BitConverter.ToSingle(source.ToArray().AsMachineEndiannessFromBigEndian(), 0);
        }

        public static float ToFloatFromLittleEndian(this IEnumerable<byte> source)
        {
            return BitConverter.ToSingle(source.ToArray().AsMachineEndiannessFromLittleEndian(), 0);
        }

        #endregion

        #region Bytes Equivalence

        /// <summary>
        /// Check two byte array are equivalent
        /// </summary>
        /// <param name="firstBytes">First bytes.</param>
        /// <param name="secondBytes">second bytes.</param>
        /// <returns>True if both byte array are equivalent, false otherwise.</returns>
        public static bool IsEqual(this byte[] firstBytes, byte[] secondBytes)
        {
            // A null on either side gives false, so IsEqual(null, null) is also false rather than
            // true.
            if (firstBytes == null || secondBytes == null)
            {
                return false;
            }
            if (firstBytes.Length != secondBytes.Length)
            {
                return false;
            }
            // Lengths are already known to match, so index i is valid in both arrays. The loop
            // stops at the first differing byte.
            for (int i = 0; i < firstBytes.Length; i++)
            {
                if (firstBytes[i] != secondBytes[i])
                {
                    return false;
                }
            }
            return true;
        }

        #endregion
    }
}
