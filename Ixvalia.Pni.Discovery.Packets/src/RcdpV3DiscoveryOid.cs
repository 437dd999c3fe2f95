/*
 * SNMP object identifiers as dotted strings; each ends in .0, which selects the scalar instance of
 * its object rather than a table row.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public static class RcdpV3DiscoveryOid
    {
        // standard IP address, subnet mask and gateway
        public const string IpAddress = "1.3.6.1.4.1.15004.4.3.1.1.0";
        public const string SubnetMask = "1.3.6.1.4.1.15004.4.3.1.2.0";
        public const string DefaultGateway = "1.3.6.1.4.1.15004.4.3.1.3.0";
        /// <summary>
        /// The four System entries sit under 1.3.6.1.2.1.1, the standard MIB-II system group; every
        /// other entry sits under the 1.3.6.1.4.1 private enterprises arc.
        /// </summary>
        public const string SystemName = "1.3.6.1.2.1.1.5.0";

        // system description contains values such as product order id and product description
        public const string SystemContact = "1.3.6.1.2.1.1.4.0";
        public const string SystemDescription = "1.3.6.1.2.1.1.1.0";
        public const string SystemLocation = "1.3.6.1.2.1.1.6.0";
        /// <summary>
        /// Device entries share the address entries' enterprise subtree but use branch 4.2 instead
        /// of 4.3.
        /// </summary>
        public const string DeviceSerialNumber = "1.3.6.1.4.1.15004.4.2.3.1.0";
        public const string DeviceBootSwVersion = "1.3.6.1.4.1.15004.4.2.3.2.0";
        public const string DeviceMainSwVersion = "1.3.6.1.4.1.15004.4.2.3.3.0";
        public const string DevicePendingBootSwVersion = "1.3.6.1.4.1.15004.4.2.3.6.0";
        public const string DevicePendingMainSwVersion = "1.3.6.1.4.1.15004.4.2.3.7.0";
        public const string DeviceCfgRevision = "1.3.6.1.4.1.15004.4.2.3.8.0";
        public const string DeviceCommIdentify = "1.3.6.1.4.1.15004.4.2.4.6.0";
    }
}
