/*
 * Reads an EPM lookup response. The 36-byte front is read on demand through properties, while the
 * constructor parses the entry list at once into EpmEntry objects. All numeric fields use the
 * endianness passed in, which is also handed to each entry. The constructor throws
 * InvalidOperationException when NumberOfEntries cannot fit in the remaining bytes.
 */
using System;
using System.Collections.Generic;
using PacketDotNet;
using PacketDotNet.Utils.Converters;
using PacketDotNet.Utils;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    public class EpmResPacket : Packet
    {
        public EpmResPacket(ByteArraySegment bas, Endianness endianness)
        {
            Header = new ByteArraySegment(bas) { Length = EpmResFields.HeaderLength };
            // Set before ParseBlocks, which reads NumberOfEntries with this endianness.
            Endianness = endianness;
            ParseBlocks(Endianness);
        }

        public Endianness Endianness { get; }

        public byte[] Handle
        {
            get { 
                return Header.Bytes.ReadBytes(Header.Offset + EpmResFields.HandlePosition, EpmResFields.HandleLength); 
            }
        }

        public uint NumberOfEntries {
            get
            {
                return Header.Bytes.ReadUInt(Header.Offset + EpmResFields.NumberOfEntriesPosition, Endianness);
            }
        }

        public uint MaxCount
        {
            get
            {
                return Header.Bytes.ReadUInt(Header.Offset + EpmResFields.MaxCountPosition, Endianness);
            }
        }

        public uint Offset {
            get
            {
                return Header.Bytes.ReadUInt(Header.Offset + EpmResFields.OffsetPosition, Endianness);
            }
        }

        public uint ActualCount{
            get
            {
                return Header.Bytes.ReadUInt(Header.Offset + EpmResFields.ActualCountPosition, Endianness);
            }
        }


        public uint ReturnCode
        {
            get
            {
                // Takes the last 4 bytes of the whole underlying array, not a position counted
                // from Header.Offset, so it depends on the response ending the buffer.
                return Header.Bytes.ReadUInt(Header.Bytes.Length - 4, Endianness);
            }
        }

        public List<EpmEntry> Entries { get; private set; }

        private void ParseBlocks(Endianness endianness)
        {
            Entries = new List<EpmEntry>();

            int offset = EpmResFields.HeaderLength;
            long available = (long)Header.Bytes.Length - Header.Offset - offset;
            // Each entry has at least a 28-byte fixed front, so the count is capped at remaining
            // bytes / 28: with 64 bytes left, 64 / 28 = 2, and a count of 3 throws. A negative
            // value means the buffer is shorter than the 36-byte front.
            if (available < 0 || NumberOfEntries > available / EpmEntryFields.HeaderLength)
            {
                throw new InvalidOperationException("number of entries " + NumberOfEntries + " exceeds the packet length");
            }
            for (var x = 0; x < NumberOfEntries; x++)
            {
                var entry = new EpmEntry(Header.Bytes,
                    Header.Offset + offset,
                    Header.Length - offset,
                    endianness);
                // EpmEntry parses itself in its constructor, so a malformed entry throws before it
                // is added.
                Entries.Add(entry);
            }
        }

    }
}
