/*
 * Turns a received block payload into two 16-bit identifiers and writes them out again behind the
 * option, sub-option and length header. The internal constructor stores the payload and parses it
 * at once, so VendorId and DeviceId are set before the object is returned. The payload must
 * therefore hold at least six bytes.
 */
using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
	/// <summary>
	/// DCP block for retrieving Device Id and Vendor Id
	/// </summary>
    public class PnDcpBlockDeviceId : PnDcpBlock
    {
        private readonly byte[] _Payload;

        internal PnDcpBlockDeviceId(DcpOption option, byte subOption, ushort dcpBlockLength, byte[] payload)
            : base(option, subOption, dcpBlockLength)
        {
            _Payload = payload;
            ParseValues();
        }

        public ushort VendorId { get; private set; }
        public ushort DeviceId { get; private set; }

        /// <summary>
        /// Byte positions inside the payload. The first two bytes are block info, which this class
        /// does not read.
        /// </summary>
        private static class Offset
        {
            public const int BlockInfo = 0;
            public const int VendorId = 2;
            public const int DeviceId = 4;
        }

        /// <summary>
        /// The output is eight bytes: option, sub-option, the big-endian length, then the vendor id
        /// and the device id, each big-endian.
        /// </summary>
        public override void WriteToByteArray(byte[] bytes, ref int offset)
        {
            bytes[offset++] = (byte)Option;
            bytes[offset++] = SubOption;
            bytes.Write(ref offset, DcpBlockLength, Endianness.BigEndian);
            bytes.Write(ref offset, VendorId, Endianness.BigEndian);
            bytes.Write(ref offset, DeviceId, Endianness.BigEndian);
        }

        private void ParseValues()
        {
            VendorId = _Payload.ReadUShort(Offset.VendorId, Endianness.BigEndian);
            DeviceId = _Payload.ReadUShort(Offset.DeviceId, Endianness.BigEndian);
        }
    }
}
