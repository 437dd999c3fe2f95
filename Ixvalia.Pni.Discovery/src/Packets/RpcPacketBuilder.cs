/*
 * Adapts an RpcPacket to IPacketBuilder, storing a payload builder beside it; BuildPacket returns
 * the RpcPacket's Bytes.
 */
using Ixvalia.Pni.Discovery.Interfaces;

namespace Ixvalia.Pni.Discovery.Packets
{
    public class RpcPacketBuilder : IPacketBuilder
    {
        private RpcPacket _RpcPacket;
        public IPacketBuilder PayloadPacket { get; }
        public RpcPacketBuilder(RpcPacket rpcPacket, IPacketBuilder payloadPacket)
        {
            _RpcPacket = rpcPacket;
            // The payload builder is only stored: BuildPacket never calls it, so it contributes no
            // bytes.
            PayloadPacket = payloadPacket;
        }
        public uint SequenceNumber {
            get
            {
                return _RpcPacket.SequenceNum;
            }
        }
        public byte[] BuildPacket()
        {
            return _RpcPacket.Bytes;
        }
    }
}
