using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// PNIO block header: BlockType, BlockLength (the bytes after the length field, version bytes
    /// included), BlockVersionHigh and BlockVersionLow. Received headers are big-endian.
    /// </summary>
    public class IodBlockHeader
    {
        public IodBlockHeader(byte[] bytes, int offset, int length)
            : this(bytes.ReadUShort(offset, Endianness.BigEndian), bytes.ReadUShort(offset + 2, Endianness.BigEndian),
                bytes[offset + 4], bytes[offset + 5])
        {
        }

        public IodBlockHeader(ushort blockType, ushort blockLength, byte blockVersionHigh, byte blockVersionLow)
        {
            BlockType = blockType;
            BlockLength = blockLength;
            BlockVersionHigh = blockVersionHigh;
            BlockVersionLow = blockVersionLow;
        }

        public ushort BlockType { get; }

        public ushort BlockLength { get; }

        public byte BlockVersionHigh { get; }

        public byte BlockVersionLow { get; }

        /// <summary>
        /// Writes the header at offset and returns the offset just past it.
        /// </summary>
        public int Write(byte[] fieldBuffer, int offset, Endianness fieldEndianness)
        {
            offset = fieldBuffer.Write(offset, BlockType, fieldEndianness);
            offset = fieldBuffer.Write(offset, BlockLength, fieldEndianness);
            offset = fieldBuffer.Write(offset, BlockVersionHigh);
            return fieldBuffer.Write(offset, BlockVersionLow);
        }
    }
}
