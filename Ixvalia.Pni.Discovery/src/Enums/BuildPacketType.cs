/*
 * Names three packet kinds; Arp is zero and so the default.
 */
namespace Ixvalia.Pni.Discovery.Enums
{
    public enum BuildPacketType
    {
        Arp,
        Icmp,
        PnDcp
    }
}
