/*
 * Ushort-backed IP setting modes; NotSet and Dhcp are aliases for 0 and 2.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public enum IpSetOption : ushort
    {
        IpNotSet = 0,
        IpSetManual = 1,
        IpSetDhcp = 2,
        NotSet = IpNotSet,
        Dhcp = IpSetDhcp
    }
}
