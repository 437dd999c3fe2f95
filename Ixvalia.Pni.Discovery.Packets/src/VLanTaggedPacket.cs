using PacketDotNet;
using PacketDotNet.Utils;
using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// IEEE 802.1Q tag (TCI, then the EtherType) as received after the Ethernet addresses; a
    /// PROFINET EtherType (0x8892) payload is parsed as a ProfinetPacket.
    /// </summary>
    public class VLanTaggedPacket : Packet
    {
        private const int HeaderLength = 4;

        public VLanTaggedPacket(ByteArraySegment bas)
        {
            Header = new ByteArraySegment(bas) { Length = HeaderLength };
            PayloadPacketOrData = new LazySlim<PacketOrByteArraySegment>(() =>
                Type == EthernetType.Profinet
                    ? new PacketOrByteArraySegment { Packet = new ProfinetPacket(Header.NextSegment()) }
                    : new PacketOrByteArraySegment { ByteArraySegment = Header.NextSegment() });
        }

        public EthernetType Type => (EthernetType) Header.Bytes.ReadUShort(Header.Offset + 2, Endianness.BigEndian);
    }
}
