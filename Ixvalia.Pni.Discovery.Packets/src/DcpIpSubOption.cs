namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// No member is 0; a default-initialised value names no IP sub-option.
    /// </summary>
    public enum DcpIpSubOption
    {
        Mac = 1,
        /// <summary>
        /// IP address used by device
        /// </summary>
        Ip = 2,
        FullIp = 3,
        MacAddress = Mac,
        IpParameter = Ip
    }
}
