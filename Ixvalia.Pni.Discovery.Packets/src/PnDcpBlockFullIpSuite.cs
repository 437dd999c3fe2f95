/*
 * Decodes a full IP-suite payload: block info, then the IP address, subnet mask and standard
 * gateway in fixed four-byte slots, then as many DNS addresses as fit in the remaining bytes.
 * Parsing runs in the public constructor, so every property is set once it returns. DnsAddresses
 * is never null after parsing, though it may be empty. WriteToByteArray writes the same fields in
 * the same order behind the option, sub-option and length header.
 */
using System;
using System.Collections.Generic;
using System.Net;
using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// DCP block for the full IP suite including DNS addresses
    /// </summary>
    public class PnDcpBlockFullIpSuite : PnDcpBlock
    {
        private readonly byte[] _Payload;
        
        public PnDcpBlockFullIpSuite(DcpOption option, byte subOption, ushort dcpBlockLength, byte[] payload)
            : base(option, subOption, dcpBlockLength)
        {
            _Payload = payload;
            ParseValues();
        }

        public ushort BlockInfo { get; private set; }
        public IPAddress IpAddress { get; private set; }
        public IPAddress SubnetMask { get; private set; }
        public IPAddress StandardGateway { get; private set; }
        public IPAddress[] DnsAddresses { get; private set; }

        private static class Offset
        {
            public const int BlockInfo = 0;
            public const int IpAddress = 2;
            public const int SubnetMask = 6;
            public const int StandardGateway = 10;
            /// <summary>
            /// DNS entries start here and repeat every four bytes.
            /// </summary>
            public const int DnsAddresses = 14;
        }

        public override void WriteToByteArray(byte[] bytes, ref int offset)
        {
            bytes[offset++] = (byte)Option;
            bytes[offset++] = SubOption;
            bytes.Write(ref offset, DcpBlockLength, Endianness.BigEndian);
            bytes.Write(ref offset, BlockInfo, Endianness.BigEndian);
            bytes.Write(ref offset, IpAddress);
            bytes.Write(ref offset, SubnetMask);
            bytes.Write(ref offset, StandardGateway);
            // The output length is 4 + 2 + 12 bytes, plus 4 for each DNS address, so two DNS
            // entries give 26 bytes.
            for (int i = 0; i < DnsAddresses.Length; i++)
            {
                bytes.Write(ref offset, DnsAddresses[i]);
            }
        }
               
        private void ParseValues()
        {
            BlockInfo = _Payload.ReadUShort(Offset.BlockInfo, Endianness.BigEndian);
            IpAddress = _Payload.ReadIpV4Address(Offset.IpAddress, Endianness.LittleEndian);
            SubnetMask = _Payload.ReadIpV4Address(Offset.SubnetMask, Endianness.LittleEndian);
            StandardGateway = _Payload.ReadIpV4Address(Offset.StandardGateway, Endianness.LittleEndian);
            int dnsOffset = Offset.DnsAddresses;
            List<IPAddress> dnsList = new List<IPAddress>();
            // The smaller of the declared length and the real size bounds the scan, so a length
            // field larger than the payload cannot cause an out-of-range read.
            int end = Math.Min(DcpBlockLength, _Payload.Length);
            // Only whole four-byte entries are read. With end 22 the loop reads at 14 and 18 and
            // then stops, and a trailing partial entry is dropped.
            while (end - dnsOffset >= 4)
            {
                dnsList.Add(_Payload.ReadIpV4Address(dnsOffset, Endianness.LittleEndian));
                dnsOffset += sizeof(uint);
            }
            DnsAddresses = dnsList.ToArray();
        }
    }
}
