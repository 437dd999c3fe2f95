/*
 * Reads the fields of a connectionless DCE/RPC header on each access. Multi-byte fields use the
 * byte order given by the header's data representation. The body is parsed lazily and dispatched
 * by interface UUID and packet type.
 */
using System;
using PacketDotNet;
using PacketDotNet.Utils;
using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Packets.Extensions;
using Ixvalia.Pni.Discovery.Statics;

namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// Connectionless DCE/RPC header (80 bytes, the multi-byte fields in the byte order of the data
    /// representation). The body is an EPM response for the endpoint mapper interface, else a PNIO
    /// CM body.
    /// </summary>
    public class RpcPacket : Packet
    {
        /// <summary>
        /// The header is fixed at 80 bytes, so NextSegment starts the body right after it.
        /// </summary>
        private const int HeaderLength = 80;
        private const int PacketTypePosition = 1;
        private const int DataRepresentationPosition = 4;
        private const int InterfaceUuidPosition = 24;
        private const int SequenceNumPosition = 64;
        private const int OperationNumberPosition = 68;

        public RpcPacket(ByteArraySegment bas)
        {
            Header = new ByteArraySegment(bas) { Length = HeaderLength };
            // The body is parsed only when the payload is first read.
            PayloadPacketOrData = new LazySlim<PacketOrByteArraySegment>(ParsePayload);
        }

        public RpcPacketType PacketType => (RpcPacketType) Header.Bytes[Header.Offset + PacketTypePosition];

        /// <summary>
        /// Only the first data representation byte is used, and the result is computed again on
        /// every access. Every multi-byte field below depends on it.
        /// </summary>
        public Endianness Endianness =>
            new RpcDataRepresentation(Header.Bytes[Header.Offset + DataRepresentationPosition], 0, 0)
                .IntegerRepresentation == RpcByteOrder.LittleEndian
                ? Endianness.LittleEndian
                : Endianness.BigEndian;

        /// <summary>
        /// The 16 bytes at offsets 24 to 39 are copied and decoded with this packet's byte order.
        /// </summary>
        public RpcObjectUuid InterfaceUuid =>
            new RpcObjectUuid(Header.Bytes.ReadBytes(Header.Offset + InterfaceUuidPosition, 16), Endianness);

        public uint SequenceNum => Header.Bytes.ReadUInt(Header.Offset + SequenceNumPosition, Endianness);

        /// <summary>
        /// OperationNumber is 2 bytes at offset 68; the PNIO CM parser uses it to choose block
        /// parsing.
        /// </summary>
        public RpcOperation Operation => (RpcOperation) Header.Bytes.ReadUShort(Header.Offset + OperationNumberPosition, Endianness);

        private PacketOrByteArraySegment ParsePayload()
        {
            var body = Header.NextSegment();
            // The text forms are compared ignoring case, so hex case does not matter. EPM requests
            // keep the raw body.
            if (string.Equals(InterfaceUuid.Uuid, RpcConstants.EpmV4Uuid, StringComparison.OrdinalIgnoreCase))
            {
                return PacketType == RpcPacketType.Response
                    ? new PacketOrByteArraySegment { Packet = new EpmResPacket(body, Endianness) }
                    : new PacketOrByteArraySegment { ByteArraySegment = body };
            }

            // Every interface other than EPM is taken as PNIO CM, whatever the packet type.
            return new PacketOrByteArraySegment { Packet = new PnioCmHeaderPacket(body, Operation, Endianness) };
        }
    }
}
