/*
 * Parses a MAC address out of a received block payload and writes it back behind the usual header.
 * The constructor parses at once, so MacAddress is set once it returns.
 */
using System.Net.NetworkInformation;
using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
	/// <summary>
	/// DCP block for reading Mac address
	/// </summary>
    public class PnDcpBlockMacAddress : PnDcpBlock
    {
        private readonly byte[] _Payload;

        public PnDcpBlockMacAddress(DcpOption option, byte subOption, ushort dcpBlockLength, byte[] payload) 
            : base(option, subOption, dcpBlockLength)
        {
            _Payload = payload;
            ParseMac();
        }

        public PhysicalAddress MacAddress { get; private set; }

        private static class Offset
        {
            /// <summary>
            /// The first two payload bytes come before the address and are skipped when reading.
            /// </summary>
            public const int MacAddress = 2;
        }

        public override void WriteToByteArray(byte[] bytes, ref int offset)
        {
            bytes[offset++] = (byte)Option;
            bytes[offset++] = SubOption;
            bytes.Write(ref offset, DcpBlockLength, Endianness.BigEndian);
            // A zero is written where those two leading bytes sit, not the values from the
            // payload.
            bytes.Write(ref offset, 0, Endianness.BigEndian);
            bytes.Write(ref offset, MacAddress);
        }

        private void ParseMac()
        {
            MacAddress = _Payload.ReadMacAddress(Offset.MacAddress, Endianness.LittleEndian);
        }
    }
}
