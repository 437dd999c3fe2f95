/*
 * Checks packet parsers and writers against hand-built bytes. It covers a DCP Identify reply read
 * through ProfinetPacket, both plain and behind an 802.1Q tag, and a DCP Get request. It also
 * covers DCP Set blocks written to a buffer, an RPC read response unwrapped down to I&M0 data,
 * I&M0 filter data, a big-endian endpoint-mapper reply and an RCDP reply carrying SNMP variables.
 * Every input is built with Bytes, so the strings are the wire bytes in order.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using Ixvalia.Pni.Discovery.Packets;
using PacketDotNet.Utils;
using PacketDotNet.Utils.Converters;
using Xunit;

namespace Ixvalia.Pni.Tests.Packets
{
    public class PacketRulesTests
    {
        /// <summary>
        /// Concatenates its parts: a string starting with a quote becomes the ASCII of its text
        /// with the quotes trimmed, any other string is hex with spaces removed, and every other
        /// part must already be a byte[]. For example Bytes("0A 0B", "'ab'") gives 0A 0B 61 62.
        /// </summary>
        private static byte[] Bytes(params object[] parts) =>
            parts.SelectMany(p => p is string s ? (s.StartsWith("'") ? Encoding.ASCII.GetBytes(s.Trim('\'')) : Convert.FromHexString(s.Replace(" ", ""))) : (byte[]) p).ToArray();

        [Fact]
        public void DcpIdentifyResponseIsParsedIntoItsBlocks()
        {
            // DcpDataLength 0x0028 = 40 covers three blocks. The name block is 4 + 7 bytes plus
            // one pad byte after the odd length (12), the IP block is 4 + 14 (18) and the device
            // ID block is 4 + 6 (10).
            var dcp = Bytes("FEFF 05 01 01020304 0000 0028",
                "0202 0007 0000", "'plc-1'", "00",
                "0102 000E 0001 0A4D0002 FFFFFF00 0A4D0001",
                "0203 0006 0000 002A 0A04");

            void AssertBlocks(PnDcpPacket packet)
            {
                Assert.Equal(DcpServiceId.Identify, packet.ServiceId);
                Assert.Equal(0x01020304u, packet.Xid);
                // A block is read before Metadata.
                Assert.Equal("plc-1", packet.BlockNameOfStation.NameOfStation);
                // Each option and suboption pair comes from the first two bytes of a block, in
                // wire order: 0202, 0102, 0203.
                Assert.Equal(new[] { (DcpOption.DeviceProperties, (byte) 2), (DcpOption.Ip, (byte) 2), (DcpOption.DeviceProperties, (byte) 3) },
                    packet.Metadata.Select(m => (m.DcpOption, m.DcpSuboption)));
                Assert.Equal(IPAddress.Parse("10.77.0.2"), packet.BlockIpParameter.IpAddress);
                Assert.Equal(IPAddress.Parse("255.255.255.0"), packet.BlockIpParameter.SubnetMask);
                Assert.Equal(IPAddress.Parse("10.77.0.1"), packet.BlockIpParameter.StandardGateway);
                Assert.Equal(IpSetOption.IpSetManual, packet.BlockIpParameter.BlockQualifier);
                Assert.Equal(0x002A, packet.BlockDeviceId.VendorId);
                Assert.Equal(0x0A04, packet.BlockDeviceId.DeviceId);
            }

            AssertBlocks((PnDcpPacket) new ProfinetPacket(new ByteArraySegment(dcp)).PayloadPacket);
            // The same reply behind an 802.1Q tag (priority 6, EtherType 0x8892).
            var tagged = new VLanTaggedPacket(new ByteArraySegment(Bytes("C000 8892", dcp)));
            AssertBlocks((PnDcpPacket) ((ProfinetPacket) tagged.PayloadPacket).PayloadPacket);
            // A Get request: one block, then padding of odd length past DcpDataLength; it lists no parsed blocks.
            var get = (PnDcpPacket) new ProfinetPacket(new ByteArraySegment(Bytes("FEFE 03 00 01020305 0000 0002", "0202 0000 00"))).PayloadPacket;
            // A Get block is only its two option bytes, 0202, which is all that DcpDataLength 2
            // covers.
            Assert.Equal(DcpOption.DeviceProperties, Assert.Single(get.DcpGetBlocks).Option);
            Assert.Empty(get.Metadata);
        }

        [Fact]
        public void DcpSetBlocksForIpAndNameAreWrittenInWireFormat()
        {
            // 32 bytes leave room for the 30 written: the IP block is 4 + 14 = 18 and the name
            // block is 4 + 7 = 11 plus one pad byte.
            var bytes = new byte[32];
            var offset = 0;
            // 14 and 7 are the values of the length fields; 7 is the two block-info bytes plus the
            // five of plc-2.
            new PnDcpBlockIpParameter(DcpOption.Ip, (byte) DcpIpSubOption.Ip, 14, IpSetOption.IpSetManual,
                IPAddress.Parse("10.77.0.2"), IPAddress.Parse("255.255.255.0"), IPAddress.Parse("10.77.0.1")).WriteToByteArray(bytes, ref offset);
            new PnDcpBlockNameOfStation(DcpOption.DeviceProperties, (byte) DcpDevicePropsSubOption.NameOfStation, 7, 1, "plc-2")
                .WriteToByteArray(bytes, ref offset);

            // Take(offset) compares only what was written, so this also checks that each
            // WriteToByteArray moves offset past its block, pad byte included.
            Assert.Equal(Bytes("0102 000E 0001 0A4D0002 FFFFFF00 0A4D0001", "0202 0007 0001", "'plc-2'", "00"), bytes.Take(offset));
        }

        [Fact]
        public void Im0ReadResponseIsParsedThroughRpcAndReadHeader()
        {
            // FragmentLength 0x0090 = 144 is the 20-byte NDR header plus ArgsLength 124.
            // ArgsLength 124 is the 64-byte IODReadResHeader plus its record data length 60. With
            // the little-endian representation the sequence bytes 05000000 read as 5.
            var udpPayload = Bytes(
                // RPC response, little-endian data representation, PNIO device interface, sequence 5, ReadImplicit
                "04 02 00 00 100000 00", new byte[16], "0100A0DE976CD111827100A02442DF7D", new byte[16],
                "00000000 01000000 05000000 0500 FFFF FFFF 9000 0000 00 00",
                // NDR header: status 0, ArgsLength 124
                "00000000 7C000000 7C000000 00000000 7C000000",
                // IODReadResHeader: index 0xAFF0, record data length 60
                "8009 003C 0100 0000", new byte[16], "00000000 0000 0001 0000 AFF0 0000003C 0000 0000", new byte[20],
                // I&M0
                "0020 0038 0100 002A", "'6ES7 515-2AM02-0AB0 '", "'S-0123456789    '", "0003 56020103 0000 0000 0003 0101 001E");

            var rpc = new RpcPacket(new ByteArraySegment(udpPayload));

            Assert.Equal(5u, rpc.SequenceNum);
            var cm = Assert.IsType<PnioCmHeaderPacket>(rpc.PayloadPacket);
            Assert.Equal(0u, cm.ArgsMaximumOrStatus);
            var res = ((PnioReadImplicit) cm.PayloadPacket).PnioIodReadImplicitResHeaderBlock;
            Assert.Equal(0xAFF0, res.Index);
            // The I&M0 block length 0x38 = 56, plus its 4 bytes of type and length, fills the 60
            // record bytes.
            var im0 = res.ImReadBlockHeader.Im0ReadRes;
            // The order ID field is 20 characters wide and the serial 16; the expected values show
            // that trailing spaces are removed.
            Assert.Equal("6ES7 515-2AM02-0AB0", im0.OrderId);
            Assert.Equal("S-0123456789", im0.ImSerialNumber);
            Assert.Equal(3, im0.ImHardwareRevision);
            // The revision bytes 56 02 01 03 read as the prefix character V and the numbers 2, 1
            // and 3.
            Assert.Equal(("V", 2, 1, 3), (((char) im0.ImRevisionPrefix).ToString(), im0.ImSwRevisionFunctionalEnhancement,
                im0.ImSwRevisionBugFix, im0.ImSwRevisionInternalChange));
        }

        [Fact]
        public void Im0FilterDataGivesTheDeviceSlotAndSubslot()
        {
            // I&M0FilterDataSubmodule block (skipped), then I&M0FilterDataDevice: API 0, slot 2, subslot 3.
            var record = Bytes("0030 001E 0100 0001 00000000 0001 0000 00000010 0002 0001 00000001 8000 00000002",
                "0032 0018 0100 0001 00000000 0001 0002 00000020 0001 0003 00000003");

            // Each block is stepped over by its length field plus 4: the first block's 0x1E = 30
            // ends exactly where the 0x0032 block begins. That block holds one API with one module
            // in slot 2 and one submodule in subslot 3.
            var module = new ImReadBlockHeader(0, record.Length, record).Im0FilterDataDevice.Apis.Single().Modules.Single();

            Assert.Equal(2, module.SlotNumber);
            Assert.Equal(3, module.Submodules.Single().SubslotNumber);
        }

        [Fact]
        public void RpcHeaderFollowsItsDataRepresentation()
        {
            var udpPayload = Bytes(
                // RPC response, big-endian data representation, endpoint mapper interface, sequence 7
                "04 02 00 00 000000 00", new byte[16], "E1AF83085D1F11C991A408002B14A0FA", new byte[16],
                "00000000 00000003 00000007 0002 FFFF FFFF 0028 0000 00 00",
                // EPM lookup response: handle, no entries, status 0
                new byte[20], "00000000 00000000 00000000 00000000 00000000");

            var rpc = new RpcPacket(new ByteArraySegment(udpPayload));

            // The representation bytes 00 00 00 select big-endian, so 00000007 reads as 7.
            // FragmentLength 0x28 = 40 is the 20-byte handle plus 20 bytes of body.
            Assert.Equal(Endianness.BigEndian, rpc.Endianness);
            Assert.Equal(7u, rpc.SequenceNum);
            Assert.Equal("e1af8308-5d1f-11c9-91a4-08002b14a0fa", rpc.InterfaceUuid.Uuid);
            var epm = Assert.IsType<EpmResPacket>(rpc.PayloadPacket);
            Assert.Equal((uint) RpcReturnCode.Success, epm.ReturnCode);
            Assert.Empty(epm.Entries);
        }

        [Fact]
        public void RcdpGetResponseSnmpVariablesAreRead()
        {
            // The SNMP data is a BER sequence of length 0x3B = 59. It holds three variable
            // sequences of 16, 20 and 17 bytes, which with their two-byte headers make 18 + 22 +
            // 19. The values use tags 04 (octet string), 40 (IpAddress) and 02 (integer).
            var rcdp = Bytes("0000 03 0001 00", new byte[143],
                "30 3B",
                "30 10 06 08 2B06010201010500 04 04", "'sw-1'",
                "30 14 06 0C 2B06010401F51C0403010100 40 04 0A4D0002",
                "30 11 06 0C 2B06010401F51C0402030800 02 01 07",
                "0000");

            var packet = new RcdpV3Packet(new ByteArraySegment(rcdp));
            // ParsePacketData is called explicitly after construction and before any property is
            // read.
            packet.ParsePacketData();

            Assert.Equal((true, 3), packet.IsSnmpAndVariableCount);
            Assert.Equal("sw-1", packet.SystemName);
            Assert.Equal(IPAddress.Parse("10.77.0.2"), packet.IpAddress);
            Assert.Equal(7, packet.DeviceCfgRevision);
        }
    }
}
