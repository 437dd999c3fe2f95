/*
 * Represents an IEEE 802.3 frame whose type field is a payload length, both for building and for
 * parsing. Addresses use PacketDotNet's EthernetFields layout, while the length is read and
 * written big-endian at Ieee8023EthernetFields.PacketLengthPosition. The parsing constructor
 * limits the header to the Ethernet header length and defers payload parsing, which treats the
 * bytes after the header as an LlcPacket. ToString adds one summary line or a verbose field block
 * before the base class output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using PacketDotNet;
using PacketDotNet.Utils.Converters;
using PacketDotNet.Utils;

namespace Ixvalia.Pni.Discovery.Packets
{
    public sealed class Ieee8023EthernetPacket : InternetLinkLayerPacket
    {
        public Ieee8023EthernetPacket(PhysicalAddress sourceHwAddress, PhysicalAddress destinationHwAddress, 
            ushort payloadLength)
        {
            // The new buffer is sized to the Ethernet header only, and no payload bytes are
            // allocated here.
            var offset = 0;
            var length = EthernetFields.HeaderLength;
            var bytes = new byte[length];
            Header = new ByteArraySegment(bytes, offset, length);

            // Header must exist before these private setters run, since each writes straight into
            // Header.Bytes.
            SourceHwAddress = sourceHwAddress;
            DestinationHwAddress = destinationHwAddress;
            // Stored big-endian, so 46 is written as bytes 00 2E.
            PacketLength = payloadLength;
        }

        public Ieee8023EthernetPacket(ByteArraySegment bas)
        {
            // Shares the caller's bytes and only narrows the length to the header, so the payload
            // begins where the header ends. The payload is parsed on first access.
            Header = new ByteArraySegment(bas) { Length = EthernetFields.HeaderLength };

            // parse the encapsulated bytes lazily
            PayloadPacketOrData = new LazySlim<PacketOrByteArraySegment>(() => ParseEncapsulatedBytes(Header));
        }

        public PhysicalAddress SourceHwAddress
        {
            get
            {
                // Each read copies the 6 address bytes into a new array.
                var addr = new byte[EthernetFields.MacAddressLength];
                for (var i = 0; i < EthernetFields.MacAddressLength; i++)
                {
                    addr[i] = Header.Bytes[Header.Offset + EthernetFields.SourceMacPosition + i];
                }
                return new PhysicalAddress(addr);
            }
            private set
            {
                // Rejects any address that is not 6 bytes long before writing anything into the
                // header.
                var addr = value.GetAddressBytes();
                if (addr.Length != EthernetFields.MacAddressLength)
                {
                    throw new InvalidOperationException("address length " + addr.Length + " not equal to the expected length of " + EthernetFields.MacAddressLength);
                }
                else
                {
                    for (var i = 0; i < EthernetFields.MacAddressLength; i++)
                    {
                        Header.Bytes[Header.Offset + EthernetFields.SourceMacPosition + i] = addr[i];
                    }
                }
            }
        }

        public PhysicalAddress DestinationHwAddress
        {
            get
            {
                var addr = new byte[EthernetFields.MacAddressLength];
                for (var i = 0; i < EthernetFields.MacAddressLength; i++)
                {
                    addr[i] = Header.Bytes[Header.Offset + EthernetFields.DestinationMacPosition + i];
                }

                return new PhysicalAddress(addr);
            }
            private set
            {
                // Uses the same length check as the source setter, writing at the destination
                // position instead.
                var addr = value.GetAddressBytes();
                if (addr.Length != EthernetFields.MacAddressLength)
                {
                    throw new InvalidOperationException("address length " + addr.Length + " not equal to the expected length of " + EthernetFields.MacAddressLength);
                }
                else
                {
                    for (var i = 0; i < EthernetFields.MacAddressLength; i++)
                    {
                        Header.Bytes[Header.Offset + EthernetFields.DestinationMacPosition + i] = addr[i];
                    }
                }
            }
        }

        /// <summary>
        /// Get/Set the length field.
        /// </summary>
        public ushort PacketLength
        {
            get
            {
                // Big-endian read of the 2-byte length at byte 12: bytes 05 DC give 1500.
                return EndianBitConverter.Big.ToUInt16(Header.Bytes, Header.Offset + Ieee8023EthernetFields.PacketLengthPosition);
            }
            private set
            {
                EndianBitConverter.Big.CopyBytes(value, Header.Bytes, Header.Offset +
                                                                          Ieee8023EthernetFields.PacketLengthPosition);
            }
        }

        /// <summary>
        /// Dark gray marks this layer in colored ToString output.
        /// </summary>
        public override string Color => AnsiEscapeSequences.DarkGray;

        /// <summary>
        /// Create a randomized Ethernet packet
        /// </summary>
        /// <returns>
        /// A <see cref="Ieee8023EthernetPacket"/>
        /// </returns>
        public static Ieee8023EthernetPacket RandomPacket()
        {
            // A fresh Random on each call draws both addresses, and the length field is left at 0.
            var r = new Random();
            var sourceMac = new byte[EthernetFields.MacAddressLength];
            var destMac = new byte[EthernetFields.MacAddressLength];

            r.NextBytes(sourceMac);
            r.NextBytes(destMac);

            var ret = new Ieee8023EthernetPacket(new PhysicalAddress(sourceMac),
                new PhysicalAddress(destMac), 0);

            return ret;
        }

        public override string ToString(StringOutputType outputFormat)
        {
            var buffer = new StringBuilder();
            var color = string.Empty;
            var colorEnd = string.Empty;
            // Color codes are used only for the two colored formats; the other formats keep the
            // empty strings.
            if (outputFormat == StringOutputType.Colored ||
                outputFormat == StringOutputType.VerboseColored)
            {
                color = Color;
                colorEnd = AnsiEscapeSequences.Reset;
            }

            if (outputFormat == StringOutputType.Normal ||
                outputFormat == StringOutputType.Colored)
            {
                // The summary line labels the length value as Type.
                buffer.AppendFormat("{0}[EthernetPacket: SourceHwAddress={2}, DestinationHwAddress={3}, Type={4}]{1}",
                    color,
                    colorEnd,
                    HexPrinter.PrintMACAddress(SourceHwAddress), HexPrinter.PrintMACAddress(DestinationHwAddress),
                    PacketLength);
            }

            if (outputFormat == StringOutputType.Verbose ||
                outputFormat == StringOutputType.VerboseColored)
            {
                var fieldValues = new Dictionary<string, string>
                {
                    {"destination", HexPrinter.PrintMACAddress(DestinationHwAddress)},
                    {"source", HexPrinter.PrintMACAddress(SourceHwAddress)}
                };

                fieldValues.Add("length", PacketLength + " (0x" + PacketLength.ToString("x") + ")");

                // Keys are left-padded to the length of the longest key so the = signs line up.
                int longestLength = RandomUtils.LongestStringLength(
                    new List<string>(fieldValues.Keys));

                // The offset is printed as a literal ?, and TotalPacketLength comes from the base
                // class.
                buffer.AppendLine("Eth:  ******* Ethernet - \"Ethernet\" - offset=? length=" + TotalPacketLength);
                buffer.AppendLine("Eth:");

                foreach (KeyValuePair<string, string> pair in fieldValues)
                {
                    buffer.AppendLine("Eth: " + pair.Key.PadLeft(longestLength) + " = " + pair.Value);
                }

                buffer.AppendLine("Eth:");
            }

            // The base class output is appended after this layer, for every format.
            buffer.Append(base.ToString(outputFormat));
            return buffer.ToString();
        }

        /// <summary>
        /// Helper method to convert payload bytes to a packet
        /// </summary>
        /// <param name="header">Header</param>
        /// <returns>Packet</returns>
        internal static PacketOrByteArraySegment ParseEncapsulatedBytes(ByteArraySegment header)
        {
            // The payload is the segment after the header, and it is wrapped as an LlcPacket
            // without looking at its content.
            var payload = header.NextSegment();
            return new PacketOrByteArraySegment
            {
                Packet = new LlcPacket(payload)
            };
        }
    }
}
