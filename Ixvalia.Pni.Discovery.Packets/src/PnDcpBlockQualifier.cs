/*
 * Wraps a DCP block whose body is a single big-endian 16-bit block qualifier, parsed from the
 * first two payload bytes and written back after the option, suboption and length header.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    using Ixvalia.Pni.Discovery.Packets.Extensions;

    public class PnDcpBlockQualifier : PnDcpBlock
    {
        private readonly byte[] _Payload;

        /// <summary>
        /// The payload must hold at least 2 bytes. Any later bytes are ignored and are not written
        /// back.
        /// </summary>
        public PnDcpBlockQualifier(DcpOption option, byte subOption, ushort dcpBlockLength, byte[] payload)
            : base(option, subOption, dcpBlockLength)
        {
            _Payload = payload;
            ParseValues();
        }

        public ushort BlockQualifier { get; private set; }

        /// <summary>
        /// Writes 6 bytes in all: option, suboption, length and qualifier.
        /// </summary>
        public override void WriteToByteArray(byte[] bytes, ref int offset)
        {
            bytes[offset++] = (byte)Option;
            bytes[offset++] = SubOption;
            bytes.Write(ref offset, DcpBlockLength, PacketDotNet.Utils.Converters.Endianness.BigEndian);
            bytes.Write(ref offset, BlockQualifier, PacketDotNet.Utils.Converters.Endianness.BigEndian);
        }

        private void ParseValues()
        {
            BlockQualifier = _Payload.ReadUShort(Offset.BlockQualifier, PacketDotNet.Utils.Converters.Endianness.BigEndian);
        }

        private static class Offset
        {
            public const int BlockQualifier = 0;
        }
    }
}
