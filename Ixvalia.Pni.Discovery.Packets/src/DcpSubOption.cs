namespace Ixvalia.Pni.Discovery.Packets
{
    // this is an "umbrella" type for all DCP block sub options and DCP_ALL
    // the DCP_ALL case is needed in discovery and identify requests
    public enum DcpSubOption
    {
        /// <summary>
        /// Only All is named here, so any other value shows as a plain number.
        /// </summary>
        All = 0xFF
    }
}
