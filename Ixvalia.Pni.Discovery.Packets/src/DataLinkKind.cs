/*
 * Three link kinds numbered zero to two, with Ethernet as the default value.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public enum DataLinkKind
    {
        Ethernet = 0,
        IpV4 = 1,
        Docsis = 2
    }
}
