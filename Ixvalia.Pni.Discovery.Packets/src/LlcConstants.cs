/*
 * Expected values for the LLC header fields and the protocol id, with the three-byte organization
 * code held as a UInt24.
 */
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    public class LlcConstants
    {
        public const byte Dsap = 0xaa;
        public const byte Ssap = 0xaa;
        public const byte ControlField = 0x03;
        public static readonly UInt24 NorneDexIncOrganizationCode = (UInt24)0xadc;
        public const ushort RcdpProtocolId = 0x1e6;
    }
}
