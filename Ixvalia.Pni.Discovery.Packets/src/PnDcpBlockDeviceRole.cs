/*
 * Decodes a device-role payload into a block-info word, a role-details byte and a reserved byte,
 * and writes the header and those two single bytes back out. Parsing runs in the constructor and
 * needs at least four payload bytes.
 */
using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// DCP block for reading Device Role
    /// </summary>
    public class PnDcpBlockDeviceRole : PnDcpBlock
    {
        private readonly byte[] _Payload;

        internal PnDcpBlockDeviceRole(DcpOption option, byte subOption, ushort dcpBlockLength, byte[] payload)
            : base(option, subOption, dcpBlockLength)
        {
            _Payload = payload;
            ParseValues();
        }

        public ushort BlockInfo { get; private set; }
        public byte DeviceRoleDetails { get; private set; }
        public byte Reserved { get; private set; }

        private static class Offset
        {
            public const int BlockInfo = 0;
            public const int DeviceRoleDetails = 2;
            public const int Reserved = 3;
        }        
        
        /// <summary>
        /// The output is six bytes: option, sub-option, the big-endian length, role details, then
        /// reserved. The block-info word read from the payload is not among them.
        /// </summary>
        public override void WriteToByteArray(byte[] bytes, ref int offset)
        {
            bytes[offset++] = (byte)Option;
            bytes[offset++] = SubOption;
            bytes.Write(ref offset, DcpBlockLength, Endianness.BigEndian);
            bytes[offset++] = DeviceRoleDetails;
            bytes[offset++] = Reserved;     
        }

        private void ParseValues()
        {
            // Offsets 0, 2 and 3 give two bytes of block info followed by the two single-byte
            // fields.
            BlockInfo = _Payload.ReadUShort(Offset.BlockInfo, Endianness.BigEndian);
            DeviceRoleDetails = _Payload[Offset.DeviceRoleDetails];
            Reserved = _Payload[Offset.Reserved];
        }
    }
}
