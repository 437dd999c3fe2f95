namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// Values are sparse (12, 61), so a range check can't replace a defined-value check.
    /// </summary>
    public enum DcpDhcpSubOption
    {
        Unknown = 0,
        HostName = 12, // used as DCP_BLOCK option part in the DCP Set
        DhcpClientIdentifier = 61, // used as DCP_BLOCK option part in the DCP Get
        ClientIdentifier = DhcpClientIdentifier
    }
}
