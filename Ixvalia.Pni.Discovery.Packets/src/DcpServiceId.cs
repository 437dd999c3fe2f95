namespace Ixvalia.Pni.Discovery.Packets
{
    // encoded along with dcp option (example option: IP, operation: SET)
    public enum DcpServiceId
    {
        /// <summary>
        /// Values start at 3; 0 to 2 have no member here.
        /// </summary>
        Get = 3,
        Set = 4,
        Identify = 5
    }
}
