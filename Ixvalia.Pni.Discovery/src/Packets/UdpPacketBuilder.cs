/*
 * Builds a PacketDotNet UDP datagram around another builder's output. The public constructor
 * chains to the private one, which creates the UdpPacket from the ports, then runs the inner
 * builder once and stores its bytes as PayloadData.
 */
using Ixvalia.Pni.Discovery.Interfaces;
using PacketDotNet;

namespace Ixvalia.Pni.Discovery.Packets
{
    public class UdpPacketBuilder : IPacketBuilder
    {
        private readonly UdpPacket _UdpPacket;

        public IPacketBuilder PayloadPacket { get; }

        public UdpPacketBuilder(ushort sourcePort, ushort destinationPort, IPacketBuilder payloadPacket):
            this(sourcePort, destinationPort)
        {
            PayloadPacket = payloadPacket;
            // The payload is built once, here; later changes to the inner builder don't reach this
            // datagram, and a null payloadPacket throws NullReferenceException.
            _UdpPacket.PayloadData = PayloadPacket.BuildPacket();
        }

        /// <summary>
        /// Runs first so _UdpPacket exists before the payload is assigned.
        /// </summary>
        private UdpPacketBuilder(ushort sourcePort, ushort destinationPort)
        {
            _UdpPacket = new UdpPacket(sourcePort, destinationPort);
        }

        public byte[] BuildPacket()
        {
            return _UdpPacket.Bytes;
        }
    }
}
