/*
 * One routing table entry, all held as integers: an address, its parent address, the port, the hop
 * count, the entry configuration and the control status.
 */
namespace VelvoLio.Models.ResponseModels
{
    public class RouteTableEntryModel
    {
        public int Address { get; set; }
        public int ParentAddress { get; set; }
        public int Port { get; set; }
        public int Hops { get; set; }
        public int EntryConfig { get; set; }
        public int ControlStatus { get; set; }
    }
}
