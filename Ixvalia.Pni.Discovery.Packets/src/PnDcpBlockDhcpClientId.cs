/*
 * Models the DHCP client-id block in both directions. The public constructor builds an outgoing
 * block from a qualifier, a DHCP type and an optional client id string, which it stores with a
 * trailing zero character. The internal constructor parses a received payload. WriteToByteArray
 * emits the header, length, qualifier, the fixed qualifier byte, the id length, the type and the
 * ASCII id, and adds a pad byte when the declared length is odd. Parsing accepts short payloads by
 * clamping the id byte count.
 */
using System;
using System.Text;
using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// DCP block for reading DHCP Client Id
    /// </summary>
    public class PnDcpBlockDhcpClientId : PnDcpBlock
    {
        private readonly byte[] _Payload;

        public PnDcpBlockDhcpClientId(
            DcpOption option, byte subOption, ushort dcpBlockLength, ushort blockQualifier,
            DcpDhcpType dhcpOption, string clientId = "")
            : base(option, subOption, dcpBlockLength)
        {
            BlockQualifier = blockQualifier;
            ClientIdQualifier = 0x3d;
            DhcpOption = dhcpOption;
            // The length counts the id characters plus one, so "abc" gives 4. The byte cast wraps
            // for ids longer than 254 characters.
            ClientIdLength = string.IsNullOrEmpty(clientId) ? (byte)1 : (byte)(clientId.Length + 1);
            if (DhcpOption == DcpDhcpType.Mac)
            {
                // A Mac type carries no id text, so the length is forced to 1 whatever string was
                // passed in.
                ClientIdLength = 1;
            }
            ClientId = GetClientIdString(clientId);
        }

        internal PnDcpBlockDhcpClientId(DcpOption option, byte subOption, ushort dcpBlockLength, byte[] payload)
            : base(option, subOption, dcpBlockLength)
        {
            _Payload = payload;
            ParseBlocks();
        }

        public ushort BlockInfo { get; private set; }
        public ushort BlockQualifier { get; }
        public byte ClientIdQualifier { get; private set; }
        public byte ClientIdLength { get; private set; }
        public string ClientId { get; private set; }
        public DcpDhcpType DhcpOption { get; private set; }

        private static class Offset
        {
            public const int BlockInfo = 0;
            public const int ClientIdQualifier = 2;
            public const int ClientIdLength = 3;
            public const int DhcpOption = 4;
            public const int DhcpClientIdPosition = 5;            
        }

        public override void WriteToByteArray(byte[] bytes, ref int offset)
        {
            bytes[offset++] = (byte)Option;
            bytes[offset++] = SubOption;
            bytes.Write(ref offset, DcpBlockLength, Endianness.BigEndian);
            bytes.Write(ref offset, BlockQualifier, Endianness.BigEndian);
            bytes[offset++] = ClientIdQualifier;
            bytes[offset++] = ClientIdLength;
            bytes[offset++] = (byte)DhcpOption;
            bytes.Write(ref offset, ClientId, Encoding.ASCII);
            // An odd declared length gets one zero pad byte so the block ends on an even boundary.
            if (DcpBlockLength % 2 == 1)
            {
                bytes[offset++] = 0;
            }
        }

        private void ParseBlocks()
        {
            BlockInfo = _Payload.ReadUShort(Offset.BlockInfo, Endianness.BigEndian);
            ClientIdQualifier = _Payload[Offset.ClientIdQualifier];
            ClientIdLength = _Payload[Offset.ClientIdLength];
            // With four or fewer declared bytes there is no type byte and no id, so defaults are
            // set and the rest of the payload is not read.
            if (DcpBlockLength <= 4)
            {
                DhcpOption = DcpDhcpType.ClientId;
                ClientId = string.Empty;
                return;
            }
            DhcpOption = (DcpDhcpType)_Payload[Offset.DhcpOption];
            // ClientIdLength counts one byte beyond the id text, so one is subtracted. The count
            // is then capped by the bytes after offset 5 and floored at zero. For example, length
            // 4 with an 8-byte payload reads 3 bytes, and length 0 reads none.
            int clientIdByteCount = Math.Max(0, Math.Min(ClientIdLength - 1, _Payload.Length - Offset.DhcpClientIdPosition));
            var clientId = clientIdByteCount > 0
                ? _Payload.ReadBytes(Offset.DhcpClientIdPosition, clientIdByteCount)
                : new byte[0];
            ClientId = Encoding.ASCII.GetString(clientId);
            // A non-empty id replaces whatever type byte was received with ClientId.
            if (ClientIdLength > 1 && !string.IsNullOrEmpty(ClientId))
            {
                DhcpOption = DcpDhcpType.ClientId;
            }
        }

        /// <summary>
        /// Every returned id ends in one zero character, and for Mac or empty input that character
        /// is the whole string.
        /// </summary>
        private string GetClientIdString(string clientId)
        {
            byte[] terminator = { 0 };
            if (string.IsNullOrEmpty(clientId) || DhcpOption == DcpDhcpType.Mac)
            {
                return Encoding.ASCII.GetString(terminator);
            }
            return clientId + Encoding.ASCII.GetString(terminator);
        }
    }
}
