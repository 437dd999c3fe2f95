/*
 * Parses the 20-byte NDR header of a PNIO CM body. On first access to the payload, it hands the
 * bytes after that header to the parser for the RPC operation, together with ArgsLength and the
 * byte order taken from the RPC header.
 */
using PacketDotNet;
using PacketDotNet.Utils;
using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// NDR header of a PNIO CM request or response body: ArgsMaximum (request) or PNIO status
    /// (response), ArgsLength, MaxCount, Offset and ActualCount; the blocks follow, parsed by the
    /// RPC operation.
    /// </summary>
    public class PnioCmHeaderPacket : Packet
    {
        /// <summary>
        /// Five 4-byte fields: 5 × 4 = 20 bytes.
        /// </summary>
        private const int HeaderLength = 20;
        /// <summary>
        /// ArgsLength is the second field, right after the 4-byte ArgsMaximum or status.
        /// </summary>
        private const int ArgsLengthPosition = 4;
        private readonly Endianness _Endianness;

        public PnioCmHeaderPacket(ByteArraySegment bas, RpcOperation operation, Endianness endianness)
        {
            _Endianness = endianness;
            // Limiting the header to 20 bytes makes NextSegment start at the first block.
            Header = new ByteArraySegment(bas) { Length = HeaderLength };
            // The lambda runs only when the payload is first read, so ArgsLength is read from the
            // bytes at that time.
            PayloadPacketOrData = new LazySlim<PacketOrByteArraySegment>(() =>
            {
                var blocks = Header.NextSegment();
                switch (operation)
                {
                    case RpcOperation.Read:
                    case RpcOperation.ReadImplicit:
                        // Read and ReadImplicit share one parser.
                        return new PacketOrByteArraySegment { Packet = new PnioReadImplicit(blocks, ArgsLength, _Endianness) };
                    case RpcOperation.Write:
                        return new PacketOrByteArraySegment { Packet = new PnioWrite(blocks, ArgsLength, _Endianness) };
                    case RpcOperation.Release:
                        return new PacketOrByteArraySegment { Packet = new PnioRelease(blocks, ArgsLength, _Endianness) };
                    // Blocks of any other operation stay raw bytes.
                    default:
                        return new PacketOrByteArraySegment { ByteArraySegment = blocks };
                }
            });
        }

        /// <summary>
        /// The same 4 bytes are read in both directions; the caller must know whether the body is a
        /// request or a response.
        /// </summary>
        public uint ArgsMaximumOrStatus => Header.Bytes.ReadUInt(Header.Offset, _Endianness);

        public uint ArgsLength => Header.Bytes.ReadUInt(Header.Offset + ArgsLengthPosition, _Endianness);
    }
}
