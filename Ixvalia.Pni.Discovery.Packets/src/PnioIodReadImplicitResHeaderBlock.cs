/*
 * Wraps a read-implicit response header block inside the buffer it was parsed from, reading each
 * field from Header.Bytes at fixed offsets past the shared write-block layout and writing them
 * back after the base fields. The constructor stores the remaining length and then calls
 * ParseBlocks, which uses it to size an ImReadBlockHeader placed directly after this block.
 */
using System;
using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    public class PnioIodReadImplicitResHeaderBlock : PnioIODWriteBlock
    {
        private int _Length;

        public PnioIodReadImplicitResHeaderBlock(byte[] buffer, int offset, int length)
            : base(offset, length, buffer)
        {
            // Must be set before ParseBlocks runs, because ParseBlocks reads it.
            _Length = length;
            ParseBlocks();

        }

        public UInt16 AdditionalValue1
        {
            get => ByteArrayExtensions.ReadUShort(Header.Bytes, Header.Offset + PnioIODWriteFields.AdditionalValue1Offset, Endianness.BigEndian);
        }

        public UInt16 AdditionalValue2
        {
            get => ByteArrayExtensions.ReadUShort(Header.Bytes, Header.Offset + PnioIODWriteFields.AdditionalValue2Offset, Endianness.BigEndian);
        }

        public byte[] Padding2
        {
            get
            {
                var buffer = new byte[PnioIodReadImplicitResHeaderBlockFields.Padding2Length];
                ByteArrayExtensions.BlockCopy(Header.Bytes, Header.Offset + PnioIodReadImplicitResHeaderBlockFields.Padding2Position, buffer, 0, buffer.Length);
                return buffer;
            }
        }

        public ImReadBlockHeader ImReadBlockHeader { get; private set; }

        public override int Write(byte[] buffer, int startOffset, Endianness endianness)
        {
            var offset = base.Write(buffer, startOffset, endianness);

            // Fields are read big-endian but written in the requested endianness.
            ByteArrayExtensions.Write(buffer, offset, AdditionalValue1, endianness);
            offset += PnioIODWriteFields.AdditionalValue1Length;

            ByteArrayExtensions.Write(buffer, offset, AdditionalValue2, endianness);
            offset += PnioIODWriteFields.AdditionalValue2Length;

            ByteArrayExtensions.BlockCopy(Padding2, 0, buffer, offset, Padding2.Length);
            offset += Padding2.Length;

            return offset;
        }

        private void ParseBlocks()
        {
            // The IM header starts right after this block, which spans BlockLength plus 4 bytes.
            // It is built only when more than 6 bytes follow that point; otherwise
            // ImReadBlockHeader stays null.
            if (Header.Offset + IodBlockHeader.BlockLength + 4 + 6 < Header.Bytes.Length)
            {
                var imOffset = Header.Offset + IodBlockHeader.BlockLength + 4;
                // The length is clamped to the bytes that remain: a 100-byte buffer, imOffset 80
                // and _Length 50 give 20.
                ImReadBlockHeader = new ImReadBlockHeader(imOffset, Math.Min(_Length, Header.Bytes.Length - imOffset), Header.Bytes);
            }
        }
    }
}
