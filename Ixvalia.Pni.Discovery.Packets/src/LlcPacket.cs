/*
 * Reads the LLC header inside an 802.3 frame and passes the following bytes on as the next layer.
 * The header view covers the 8 bytes described by LlcFields. DSAP, SSAP and the control field are
 * single bytes, and the organization code is a big-endian 3-byte value. The payload after those 8
 * bytes is parsed on first access as an RcdpV3Packet.
 */
using System;
using System.Threading;
using PacketDotNet;
using PacketDotNet.Utils.Converters;
using PacketDotNet.Utils;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    public class LlcPacket : Packet
    {
        public LlcPacket(ByteArraySegment bas)
        {
            // Narrows the given segment to 8 bytes, so NextSegment later starts right after the
            // protocol id.
            Header = new ByteArraySegment(bas) { Length = LlcFields.HeaderLength };

            // parse the encapsulated bytes lazily
            PayloadPacketOrData = new LazySlim<PacketOrByteArraySegment>(() => ParseEncapsulatedBytes(Header));
        }

        public byte Dsap
        {
            // Each of these getters reads one byte at its LlcFields position.
            get { return Header.Bytes[Header.Offset + LlcFields.DsapPosition]; }
            private set
            {
                char val = (char)value;
                EndianBitConverter.Big.CopyBytes(val, Header.Bytes, Header.Offset + LlcFields.DsapPosition);
            }
        }

        public byte Ssap
        {
            get { return Header.Bytes[Header.Offset + LlcFields.SsapPosition]; }
            private set
            {
                char val = (char)value;
                EndianBitConverter.Big.CopyBytes(val, Header.Bytes, Header.Offset + LlcFields.SsapPosition);
            }
        }

        public byte ControlField
        {
            get { return Header.Bytes[Header.Offset + LlcFields.ControlFieldPosition]; }
            private set
            {
                char val = (char)value;
                EndianBitConverter.Big.CopyBytes(val, Header.Bytes, Header.Offset + LlcFields.ControlFieldPosition);
            }
        }



        public UInt24 OrganizationCode
        {
            get
            {
                // Reads the three bytes at 3, 4 and 5, most significant first, so bytes 01 02 03
                // give 0x010203.
                return Header.Bytes.ReadUInt24(Header.Offset + LlcFields.OrganizationCodePosition,
                    Endianness.BigEndian);
            }
            private set
            {
                UInt24 v = value;
                Header.Bytes.Write(Header.Offset + LlcFields.OrganizationCodePosition, v, Endianness.BigEndian);
            }
        }

        private PacketOrByteArraySegment ParseEncapsulatedBytes(ByteArraySegment header)
        {
            // The bytes after the 8-byte header become an RcdpV3Packet.
            var payload = header.NextSegment();
            return new PacketOrByteArraySegment
            {
                Packet = new RcdpV3Packet(payload)

            };
        }
    }
}
