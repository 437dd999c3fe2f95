/*
 * Holds MAC addresses as dash-separated hex strings and IPv4 addresses in dotted form. All are
 * constants, so they are copied into callers when built, and any parsing must accept these exact
 * text formats.
 */
namespace Ixvalia.Pni.Discovery.Statics
{
    public static class FixedMacIp
    {
        public const string BroadcastMac = "FF-FF-FF-FF-FF-FF";
        public const string DcpMulticastMac = "01-0E-CF-00-00-00";
        public const string RcdpMulticastMac = "01-0A-DC-00-00-01";
        public const string DefaultMac = "00-00-00-00-00-00";
        public const string DefaultIp = "0.0.0.0";
        public const string DefaultAdapterIp = "192.168.0.254";
        public const string DefaultSubnetMask = "255.255.255.0";
        public const string CaptureFileRandomMac = "11-22-33-44-55-66";
    }
}
