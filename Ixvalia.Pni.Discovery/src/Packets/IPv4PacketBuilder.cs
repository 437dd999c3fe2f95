/*
 * Wraps another builder's bytes in an IPv4 packet. The packet and its header fields are completed
 * once, in the constructor, and BuildPacket only returns them.
 */
using System.Net;
using Ixvalia.Pni.Discovery.Interfaces;
using PacketDotNet;

namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// IPv4 packet builder; the total length and the header checksum are computed from the payload.
    /// </summary>
    public class IPv4PacketBuilder : IPacketBuilder
    {
        private readonly IPv4Packet _IPv4Packet;

        public IPv4PacketBuilder(IPAddress sourceAddress, IPAddress destinationAddress, ProtocolType protocol,
            IPacketBuilder payloadPacket)
        {
            PayloadPacket = payloadPacket;
            _IPv4Packet = new IPv4Packet(sourceAddress, destinationAddress)
            {
                Protocol = protocol,
                PayloadData = payloadPacket.BuildPacket()
            };
            // The lengths are updated after the payload is set and before the checksum, because
            // the header checksum covers the total length field; swapping these two calls would
            // leave a checksum over the old length.
            _IPv4Packet.UpdateCalculatedValues();
            _IPv4Packet.UpdateIPChecksum();
        }

        public IPacketBuilder PayloadPacket { get; }

        public byte[] BuildPacket()
        {
            return _IPv4Packet.Bytes;
        }
    }
}
