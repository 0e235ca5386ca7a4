namespace VelvoLio.Interface
{
    public interface IYSIPPacket
    {
        byte[] DestinationAddress { get; set; }
        int Variable { get; set; }
        byte[] DeviceMeasurement { get; set; }
        byte[] Data { get; set; }
    }
}
