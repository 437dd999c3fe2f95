/*
 * Protocol versions one to three; the default value zero matches no member.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public enum RcdpProtocolVersion
    {
        V1 = 0x01,
        V2 = 0x02,
        V3 = 0x03
    }
}
