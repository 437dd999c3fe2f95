namespace Ixvalia.Pni.Core.Model
{
    /// <summary>
    /// Represents the scanning protocol 
    /// </summary>
    public enum ScanProtocol
    {
        /// <summary>
        /// DCP protocol
        /// </summary>
        DCP,
        /// <summary>
        /// RCDP protocol
        /// </summary>
        RCDP,
        /// <summary>
        /// ICMP protocol
        /// </summary>
        ICMP
    }
}
