/*
 * Wraps an already-built RcdpV3Packet so it can serve as an IPacketBuilder: BuildPacket hands back
 * that packet's Bytes, and SequenceNumber reads through to it.
 */
using PacketDotNet;
using Ixvalia.Pni.Discovery.Interfaces;

namespace Ixvalia.Pni.Discovery.Packets
{
    public class RcdpV3PacketBuilder : IPacketBuilder
    {
        private RcdpV3Packet _RcdpV3Packet;

        public RcdpV3PacketBuilder(RcdpV3Packet rcdpV3Packet)
        {
            _RcdpV3Packet = rcdpV3Packet;
            // This builder has no nested payload builder, so PayloadPacket stays null.
            PayloadPacket = null;
        }

        public ushort SequenceNumber
        {
            get
            {
                return _RcdpV3Packet.SequenceNumber;
            }
        }

        public IPacketBuilder PayloadPacket { get; }

        public byte[] BuildPacket()
        {
            // Nothing is assembled here; the result is whatever the wrapped packet's Bytes hold at
            // call time.
            return _RcdpV3Packet.Bytes;
        }
    }
}
