using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
	/// <summary>
	/// DCP block for confirming End of Transaction
	/// </summary>
    public class PnDcpBlockEndTransaction : PnDcpBlock
    {
        private readonly byte[] _Payload;

        /// <summary>
        /// Builds an outgoing block; the qualifier follows the length field.
        /// </summary>
        public PnDcpBlockEndTransaction(DcpOption option, byte subOption, ushort dcpBlockLength, ushort blockQualifier)
            : base(option, subOption, dcpBlockLength)
        {
            BlockQualifier = blockQualifier;
        }

        internal PnDcpBlockEndTransaction(DcpOption option, byte subOption, ushort dcpBlockLength, byte[] payload)
            : base(option, subOption, dcpBlockLength)
        {
            _Payload = payload;
            ParseBlocks();
        }

        public ushort BlockQualifier { get; private set; }

        private static class Offset
        {
            public const int BlockQualifier = 0;
        }

        /// <summary>
        /// The two header bytes are followed by the length field and then the qualifier.
        /// </summary>
        public override void WriteToByteArray(byte[] bytes, ref int offset)
        {
            bytes[offset++] = (byte)Option;
            bytes[offset++] = SubOption;
            bytes.Write(ref offset, DcpBlockLength, Endianness.BigEndian);
            bytes.Write(ref offset, BlockQualifier, Endianness.BigEndian);
        }

        private void ParseBlocks()
        {
            BlockQualifier = _Payload.ReadUShort(Offset.BlockQualifier, Endianness.BigEndian);
        }
    }
}
