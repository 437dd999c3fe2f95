/*
 * Wraps another builder's bytes in an Ethernet II frame. The payload is built once, in the
 * constructor, and BuildPacket hands back the finished frame's bytes without building anything
 * again.
 */
using System.Net.NetworkInformation;
using Ixvalia.Pni.Discovery.Interfaces;
using PacketDotNet;

namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// Ethernet II frame builder: destination, source, EtherType and the payload's bytes.
    /// </summary>
    public class EthernetPacketBuilder : IPacketBuilder
    {
        private readonly EthernetPacket _EthernetPacket;

        public EthernetPacketBuilder(PhysicalAddress sourceHwAddress, PhysicalAddress destinationHwAddress,
            EthernetType type, IPacketBuilder payloadPacket)
        {
            PayloadPacket = payloadPacket;
            // The type is written exactly as given, so a caller can pass an IEEE 802.3 length in
            // its place, as BuildRcdpPacket does.
            _EthernetPacket = new EthernetPacket(sourceHwAddress, destinationHwAddress, type)
            {
                PayloadData = payloadPacket.BuildPacket()
            };
        }

        public IPacketBuilder PayloadPacket { get; }

        public byte[] BuildPacket()
        {
            return _EthernetPacket.Bytes;
        }
    }
}
