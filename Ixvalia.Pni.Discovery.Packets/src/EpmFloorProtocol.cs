/*
 * Floor protocol codes, declared out of numeric order; the default value zero matches no member.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public enum EpmFloorProtocol
    {
        Uuid = 13,
        Rpc = 10,
        Udp = 8,
        Ip = 9
    }
}
