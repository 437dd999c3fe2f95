/*
 * Holds a DCP block carrying one 16-bit value given directly to its only constructor. It is
 * serialized as option, suboption, big-endian block length and the big-endian value, 6 bytes in
 * all.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    using Ixvalia.Pni.Discovery.Packets.Extensions;

    public class PnDcpBlockResetFactorySettings : PnDcpBlock
    {

        public PnDcpBlockResetFactorySettings(DcpOption option, byte subOption, ushort dcpBlockLength, ushort data)
            : base(option, subOption, dcpBlockLength)
        {
            Data = data;
        }

        /// <summary>
        /// Read-only after construction. The class has no parsing path, so it is set only from the
        /// constructor argument.
        /// </summary>
        public ushort Data { get; }

        public override void WriteToByteArray(byte[] bytes, ref int offset)
        {
            bytes[offset++] = (byte)Option;
            bytes[offset++] = SubOption;
            bytes.Write(ref offset, DcpBlockLength, PacketDotNet.Utils.Converters.Endianness.BigEndian);
            bytes.Write(ref offset, Data, PacketDotNet.Utils.Converters.Endianness.BigEndian);
        }

    }
}
