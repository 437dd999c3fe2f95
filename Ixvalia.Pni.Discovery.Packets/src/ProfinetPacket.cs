/*
 * Decodes the first layer of a Profinet frame: a 2-byte header holding the big-endian frame ID,
 * with the rest handed lazily to PnDcpPacket. ProfinetFields fixes the header layout.
 * ProfinetPacket limits its Header to that length, reads and writes the frame ID in place in the
 * shared buffer, and formats itself for PacketDotNet's string output modes before appending the
 * base packet's text.
 */
using System;
using System.Text;
using PacketDotNet;
using PacketDotNet.Utils;
using PacketDotNet.Utils.Converters;

namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// Fields for Profinet packet
    /// </summary>
    public class ProfinetFields
    {
        /// <summary>
        /// Length field
        /// </summary>
        public static readonly int HeaderLength;
        /// <summary>
        /// Length
        /// </summary>
        public static readonly int PnioFrameIdLength;
        /// <summary>
        /// Position
        /// </summary>
        public static readonly int PnioFrameIdPosition;

        /// <summary>
        /// Static initializer
        /// </summary>
        static ProfinetFields()
        {
            PnioFrameIdLength = 2;
            PnioFrameIdPosition = 0;
            // The header is exactly the frame ID, so HeaderLength is 2.
            HeaderLength = PnioFrameIdLength;
        }
    }

    public class ProfinetPacket : InternetPacket
    {
        public ProfinetPacket(ByteArraySegment bas)
        {
            Header = new ByteArraySegment(bas);
            Header.Length = ProfinetFields.HeaderLength;
            // Payload parsing is deferred until first access, and every payload is parsed as a
            // PnDcpPacket whatever the frame ID.
            PayloadPacketOrData = new LazySlim<PacketOrByteArraySegment>(() => ParseEncapsulatedBytes(Header));
        }

        /// <summary>
        /// This is virtual, so subclasses can report another type; this class always reports
        /// Profinet.
        /// </summary>
        public virtual EthernetType Type => EthernetType.Profinet;

        public PnioFrameId PnioFrameId
        {
            get => (PnioFrameId)EndianBitConverter.Big.ToUInt16(Header.Bytes, Header.Offset + ProfinetFields.PnioFrameIdPosition);
            set
            {
                var shortValue = (ushort)value;
                // Writes into the shared byte array, which changes the captured frame bytes
                // themselves.
                EndianBitConverter.Big.CopyBytes(shortValue, Header.Bytes, Header.Offset + ProfinetFields.PnioFrameIdPosition);
            }
        }

        public override string Color => AnsiEscapeSequences.LightCyan;

        public override string ToString(StringOutputType outputFormat)
        {
            var buffer = new StringBuilder();

            var color = string.Empty;
            var resetColor = string.Empty;
            // Colour codes are set only for the two coloured modes, and the other modes leave both
            // strings empty.
            if ((outputFormat == StringOutputType.Colored) ||
                (outputFormat == StringOutputType.VerboseColored))
            {
                color = Color;
                resetColor = AnsiEscapeSequences.Reset;
            }

            // build the output for non-verbose and verbose
            if ((outputFormat == StringOutputType.Normal) ||
                (outputFormat == StringOutputType.Colored))
            {
                // Arguments are ordered color, reset, frame ID, type, so {2} and {3} carry the
                // data and the reset code closes the line.
                buffer.AppendFormat("{0}[ProfinetPacket: PnioFrameId={2}, Type={3}]{1}",
                    color,
                    resetColor,
                    PnioFrameId,
                    Type);
            }

            if ((outputFormat == StringOutputType.Verbose) ||
                (outputFormat == StringOutputType.VerboseColored))

            {
                var vals = new System.Collections.Generic.Dictionary<string, string>
                {
                    {"PnioFrameId", (PnioFrameId).ToString()},
                    {"type", Type + " (0x" + Type.ToString("x") + ")"},
                };

                // Keys are right-aligned to the longest key so that the values line up.
                var longest = RandomUtils.LongestStringLength(new System.Collections.Generic.List<string>(vals.Keys));

                buffer.AppendLine("Profinet:  ******* Profinet - \"Profinet\" - offset=? length=" + TotalPacketLength);
                buffer.AppendLine("Profinet:");

                foreach (System.Collections.Generic.KeyValuePair<string, string> kv in vals)
                {
                    buffer.AppendLine("Profinet: " + kv.Key.PadLeft(longest) + " = " + kv.Value);
                }
                buffer.AppendLine("Profinet:");
            }

            // information from the base
            buffer.Append(base.ToString(outputFormat));
            return buffer.ToString();
        }

        internal static new PacketOrByteArraySegment ParseEncapsulatedBytes(ByteArraySegment header)
        {
            // The payload starts right after the 2-byte header, taken via NextSegment on the
            // limited Header.
            ByteArraySegment encapsulatedBytes = header.NextSegment();

            return new PacketOrByteArraySegment
            {
                Packet = new PnDcpPacket(encapsulatedBytes)
            };
        }
    }
}
