/*
 * Converts between numeric values and byte arrays in an explicitly chosen byte order, independent
 * of the host CPU's order, and compares byte arrays element by element. Each encoder takes
 * BitConverter.GetBytes output in host order and passes it through AsBigEndian or AsLittleEndian.
 * Each decoder copies the input sequence to an array, puts it into host order with an
 * AsMachineEndianness helper, and reads it with BitConverter starting at offset 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelvoLio.AndroidBTFramework.Bluetooth
{
    /// <summary>
    /// Byte Type Data Convert Class
    /// </summary>
    public static class ByteExtensions
    {
        //big endian 방식으로 변환을 진행합니다.
        private static byte[] AsBigEndian(this byte[] bytes)
        {
            // On a little-endian host the bytes are reversed into a new array. On a big-endian
            // host the same array instance is returned unchanged.
            return !BitConverter.IsLittleEndian ? bytes : bytes.Reverse().ToArray();
        }

        //little endian 방식으로 변환을 진행합니다.
        private static byte[] AsLittleEndian(this byte[] bytes)
        {
            return BitConverter.IsLittleEndian ? bytes : bytes.Reverse().ToArray();
        }

        /// <summary>
        /// Reversing is its own inverse, so this uses the same test as AsBigEndian. Here it turns
        /// big-endian input into the host order that BitConverter reads.
        /// </summary>
        private static byte[] AsMachineEndiannessFromBigEndian(this byte[] bytes)
        {
            return !BitConverter.IsLittleEndian ? bytes : bytes.Reverse().ToArray();
        }

        /// <summary>
        /// Little-endian input is already in host order on a little-endian host, so it is reversed
        /// only on a big-endian host.
        /// </summary>
        private static byte[] AsMachineEndiannessFromLittleEndian(this byte[] bytes)
        {
            return !BitConverter.IsLittleEndian ? bytes.Reverse().ToArray() : bytes;
        }

        #region int value convert

        /// <summary>
        /// Example on a little-endian host: 0x01020304 gives {04,03,02,01} from GetBytes, which is
        /// reversed to {01,02,03,04}.
        /// </summary>
        public static byte[]  ToBytesBigEndian(this int source)
        {
            return AsBigEndian(BitConverter.GetBytes(source));
        }

        public static byte[] ToBytesLittleEndian(this int source)
        {
            return AsLittleEndian(BitConverter.GetBytes(source));
        }

        #endregion

        #region Convert Int Value FromByte

        //bytes to int (Big Endian) conv 
        public static int ToIntFromBigEndian(this IEnumerable<byte> source)
        {
            // ToArray copies the sequence so it can be reversed as an array. Example:
            // {01,02,03,04} is reversed to {04,03,02,01} on a little-endian host, and ToInt32
            // reads that as 0x01020304. BitConverter throws ArgumentException if fewer than four
            // bytes are supplied.
            return BitConverter.ToInt32(source.ToArray().AsMachineEndiannessFromBigEndian(), 0);
        }

        //bytes to int (Little Endian) conv
        public static int ToIntFromLittleEndian(this IEnumerable<byte> source)
        {
            return BitConverter.ToInt32(source.ToArray().AsMachineEndiannessFromLittleEndian(), 0);
        }

        #endregion


        #region unit value convert

        /// <summary>
        /// Same pattern as the int version: four bytes, most significant first. For example,
        /// 0xFFFFFFFF gives {FF,FF,FF,FF} in either order.
        /// </summary>
        public static byte[] ToBytesBigEndian(this uint source)
        {
            return AsBigEndian(BitConverter.GetBytes(source));
        }

        public static byte[] ToBytesLittleEndian(this uint source)
        {
            return AsLittleEndian(BitConverter.GetBytes(source));
        }

        #endregion

        #region Convert UInt Value FromByte

        //bytes to uint (Big Endian) conv 
        public static uint ToUintFromBigEndian(this IEnumerable<byte> source)
        {
            return BitConverter.ToUInt32(source.ToArray().AsMachineEndiannessFromBigEndian(), 0);
        }

        //bytes to uint (Little Endian) conv
        public static uint ToUintFromLittleEndian(this IEnumerable<byte> source)
        {
            return BitConverter.ToUInt32(source.ToArray().AsMachineEndiannessFromLittleEndian(), 0);
        }

        #endregion

        #region Short Value Convert

        //short to bytes(big endian) conv
        public static byte[] ToBytesBigEndian(this short source)
        {
            // A short yields two bytes, so 0x0102 becomes {01,02} here and {02,01} from
            // ToBytesLittleEndian.
            return AsBigEndian(BitConverter.GetBytes(source));
        }

        //short to bytes(little endian conv)
        public static byte[] ToBytesLittleEndian(this short source)
        {
            return AsLittleEndian(BitConverter.GetBytes(source));
        }

        #endregion

        #region Convert short Value FromByte

        //bytes to short (Big Endian) conv
        public static short ToShortFromBigEndian(this IEnumerable<byte> source)
        {
            return BitConverter.ToInt16(source.ToArray().AsMachineEndiannessFromBigEndian(), 0);
        }

        //bytes to ushort (Big Endian) conv
        public static ushort ToUShortFromBigEndian(this IEnumerable<byte> source)
        {
            // Reads two bytes as unsigned, so {FF,FE} gives 65534, while ToShortFromBigEndian
            // gives -2 for the same input.
            return BitConverter.ToUInt16(source.ToArray().AsMachineEndiannessFromBigEndian(), 0);
        }

        //bytes to short (Little Endian) conv
        public static short ToShortFromLittleEndian(this IEnumerable<byte> source)
        {
            return BitConverter.ToInt16(source.ToArray().AsMachineEndiannessFromLittleEndian(), 0);
        }

        #endregion


        #region UShort Value Convert

        //ushort to bytes(big endian) conv
        public static byte[] ToBytesBigEndian(this ushort source)
        {
            return AsBigEndian(BitConverter.GetBytes(source));
        }

        //ushort to bytes(little endian conv)
        public static byte[] ToBytesLittleEndian(this ushort source)
        {
            return AsLittleEndian(BitConverter.GetBytes(source));
        }

        #endregion

        #region Convert Ushort Value FromByte 

        //Bytes to Ushort (Big Endian) conv
        public static ushort ToUshortFromBigEndian(this IEnumerable<byte> source)
        {
            return BitConverter.ToUInt16(source.ToArray().AsMachineEndiannessFromBigEndian(), 0);
        }

        //Bytes to Ushort (Little Endian) conv
        public static ushort ToUshortFromLittleEndian(this IEnumerable<byte> source)
        {
            return BitConverter.ToUInt16(source.ToArray().AsMachineEndiannessFromLittleEndian(), 0);
        }

        #endregion

        #region Float Value Convert

        //float to bytes(big endian) conv
        public static byte[] ToBytesBigEndian(this float source)
        {
            // The four bytes are the IEEE 754 single-precision bit pattern, so 1.0f becomes
            // {3F,80,00,00} in big-endian order.
            return AsBigEndian(BitConverter.GetBytes(source));
        }

        //float to bytes(little endian) conv
        public static byte[] ToBytesLittleEndian(this float source)
        {
            return AsLittleEndian(BitConverter.GetBytes(source));
        }

        #endregion

        #region Convert Float Value FromByte

        //bytes to float (Big endian) conv
        public static float ToFloatFromBigEndian(this IEnumerable<byte> source)
        {
            return BitConverter.ToSingle(source.ToArray().AsMachineEndiannessFromBigEndian(), 0);
        }

        //bytes to float (Litlle endian) conv
        public static float ToFloatFromLittleEndian(this IEnumerable<byte> source)
        {
            // Needs at least four bytes, otherwise BitConverter throws. {00,00,80,3F} decodes to
            // 1.0f.
            return BitConverter.ToSingle(source.ToArray().AsMachineEndiannessFromLittleEndian(), 0);
        }

        #endregion

        #region Byte Equals

        public static bool IsEqual(this byte[] firstBytes, byte[] secondBytes)
        {
            // A null on either side, including both being null, returns false rather than
            // throwing.
            if (firstBytes == null || secondBytes == null )
            {
                return false;
            }

            // Checking lengths first keeps the loop from indexing past the shorter array. Two
            // empty arrays skip the loop and compare as equal.
            if (firstBytes.Length != secondBytes.Length)
            {
                return false;
            }

            int maxByteValue = firstBytes.Length;

            // Returns at the first differing byte, so the time taken depends on where the arrays
            // first differ.
            for (int i = 0; i < maxByteValue; i++)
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
