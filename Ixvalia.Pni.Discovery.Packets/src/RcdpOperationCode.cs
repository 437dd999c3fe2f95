namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// Snmp is 0, so a default-initialised code reads as Snmp, not as Error; codes run without gaps
    /// from 0x00 to 0x08.
    /// </summary>
    public enum RcdpOperationCode
    {
        // service data is a SNMP packet
        Snmp = 0x00,
        // a get response carries SNMP data
        GetResponse = Snmp,
        SnmpResponse = Snmp,

        // service has to return a standard field
        // otherwise it is not a RCDP packet; service returns
        // DiscoveryAck
        Discovery = 0x01,

        /// Response to Discover
        DiscoveryAck = 0x02,
        ScanResponse = DiscoveryAck,

        // unknown request or DB error encountered by service
        Error = 0x03,

        // this operation is not supported
        ReDiscovery = 0x04,

        // this operation is not supported
        ReDiscoveryAck = 0x05,

        // this operation is not supported
        DisableRcdp = 0x06,

        // this operation is not supported
        GetOnlyModeRcdp = 0x07,

        // this operation is not supported
        ResetSeqNumber = 0x08,
        Get = Snmp,
        Set = Snmp,
        IpConfigurationResponse = Snmp,
        RcdpIdentify6 = ResetSeqNumber + 1
    }
}
