/*
 * Represents the IP-parameter block, either parsed from a received payload or built from explicit
 * values for sending. Both constructors fill the same four properties: a 16-bit qualifier held as
 * an IpSetOption, plus the IP address, subnet mask and gateway. WriteToByteArray emits the header,
 * the big-endian length, the qualifier and the three addresses in that order, which is the layout
 * ParseBlocks reads.
 */
using System.Net;
using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
	/// <summary>
	/// DCP block for reading and writing the IP parameters of the device
	/// </summary>
    public class PnDcpBlockIpParameter : PnDcpBlock
    {
        private readonly byte[] _Payload;
        
        public PnDcpBlockIpParameter(DcpOption option, byte subOption, ushort dcpBlockLength, byte[] payload)
            : base(option, subOption, dcpBlockLength)
        {
            _Payload = payload;
            ParseBlocks();
        }

        /// <summary>
        /// Takes the addresses as given. No payload is stored, so an object built this way is only
        /// written, never parsed.
        /// </summary>
        public PnDcpBlockIpParameter(DcpOption option, byte subOption, ushort dcpBlockLength, IpSetOption setOption, IPAddress ipAddress, IPAddress subnetMask, IPAddress gateway)
            : base(option, subOption, dcpBlockLength)
        {
            BlockQualifier = setOption;
            IpAddress = ipAddress;
            SubnetMask = subnetMask;
            StandardGateway = gateway;
        }

        public IpSetOption BlockQualifier { get; private set; }
        public IPAddress IpAddress { get; private set; }
        public IPAddress SubnetMask { get; private set; }
        public IPAddress StandardGateway { get; private set; }

        /// <summary>
        /// Each address takes four bytes, so the fields sit at 2, 6 and 10 and the payload must
        /// hold at least 14 bytes.
        /// </summary>
        private static class OffsetIpv4
        {
            public const int BlockQualifier = 0;
            public const int IpAddress = 2;
            public const int SubnetMask = 6;
            public const int StandardGateway = 10;
        }
        
        public override void WriteToByteArray(byte[] bytes, ref int offset)
        {
            bytes[offset++] = (byte)Option;
            bytes[offset++] = SubOption;
            bytes.Write(ref offset, DcpBlockLength, Endianness.BigEndian);
            bytes.Write(ref offset, (ushort)BlockQualifier, Endianness.BigEndian);
            bytes.Write(ref offset, IpAddress);
            bytes.Write(ref offset, SubnetMask);
            bytes.Write(ref offset, StandardGateway);
        }

        private void ParseBlocks()
        {
            // The qualifier is read big-endian and cast directly, so a value outside the enum
            // still gives an IpSetOption holding that number.
            BlockQualifier = (IpSetOption)_Payload.ReadUShort(OffsetIpv4.BlockQualifier, Endianness.BigEndian);
            IpAddress = _Payload.ReadIpV4Address(OffsetIpv4.IpAddress, Endianness.LittleEndian);
            SubnetMask = _Payload.ReadIpV4Address(OffsetIpv4.SubnetMask, Endianness.LittleEndian);
            StandardGateway = _Payload.ReadIpV4Address(OffsetIpv4.StandardGateway, Endianness.LittleEndian);
        }
    }
}
