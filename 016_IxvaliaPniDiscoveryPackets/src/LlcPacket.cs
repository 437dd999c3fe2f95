using System;
using System.Threading;
using PacketDotNet0200;
using PacketDotNet0200.MiscUtil.Conversion;
using PacketDotNet0200.Utils;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    public class LlcPacket : Packet
    {
        public LlcPacket(ByteArraySegment bas)
        {
            Header = new ByteArraySegment(bas) { Length = LlcFields.HeaderLength };

            // parse the encapsulated bytes lazily
            PayloadPacketOrData = new Lazy<PacketOrByteArraySegment>(() => ParseEncapsulatedBytes(Header),
                LazyThreadSafetyMode.PublicationOnly);
        }

        public byte Dsap
        {
            get { return Header.Bytes[Header.Offset + LlcFields.DsapPosition]; }
            private set
            {
                char val = (char)value;
                EndianBitConverter.Big.CopyBytes((char)val, Header.Bytes, Header.Offset + LlcFields.DsapPosition);
            }
        }

        public byte Ssap
        {
            get { return Header.Bytes[Header.Offset + LlcFields.SsapPosition]; }
            private set
            {
                char val = (char)value;
                EndianBitConverter.Big.CopyBytes((char)val, Header.Bytes, Header.Offset + LlcFields.SsapPosition);
            }
        }

        public byte ControlField
        {
            get { return Header.Bytes[Header.Offset + LlcFields.ControlFieldPosition]; }
            private set
            {
                char val = (char)value;
                EndianBitConverter.Big.CopyBytes((char)val, Header.Bytes, Header.Offset + LlcFields.ControlFieldPosition);
            }
        }



        public UInt24 OrganizationCode
        {
            get
            {
                return Header.Bytes.ReadUInt24(Header.Offset + LlcFields.OrganizationCodePosition,
                    Endianness.Big);
            }
            private set
            {
                UInt24 v = value;
                Header.Bytes.Write(Header.Offset + LlcFields.OrganizationCodePosition, v, Endianness.Big);
            }
        }

        private PacketOrByteArraySegment ParseEncapsulatedBytes(ByteArraySegment header)
        {
            var payload = header.EncapsulatedBytes();
            return new PacketOrByteArraySegment
            {
                Packet = new RcdpV3Packet(payload)

            };
        }
    }
}
