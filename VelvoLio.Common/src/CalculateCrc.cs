namespace VelvoLio.Common
{
    /// <summary>
    /// CRC-16/CCITT-FALSE (polynomial 0x1021, initial value 0xFFFF), returned as 2 bytes, most
    /// significant byte first. Protects request frames and the records of logged files.
    /// </summary>
    public class CalculateCrc : ICalculateCrc
    {
        private static CalculateCrc instance;

        public static CalculateCrc Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CalculateCrc();
                }
                return instance;
            }
        }

        public byte[] Calculate(byte[] data)
        {
            ushort crc = 0xFFFF;
            foreach (byte item in data)
            {
                crc ^= (ushort)(item << 8);
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                }
            }
            return new byte[] { (byte)(crc >> 8), (byte)crc };
        }
    }
}
