namespace Ixvalia.Pni.Discovery.Packets
{
    // hardware type in DHCP block
    public enum DcpDhcpType : byte
    {
        /// <summary>
        /// The enum is backed by byte, so a cast to byte keeps the whole value.
        /// </summary>
        ClientId = 0, // a client id specified by a third party
        Mac = 1 // client id equal to device's MAC address
    }
}
