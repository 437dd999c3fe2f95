/*
 * Models IO write blocks and the packet that carries them. PnioIODWriteBlock reads the fields
 * shared by request and response blocks from the underlying byte array at offsets from
 * PnioIODWriteFields. Its virtual Write serializes those fields in field order and returns the
 * offset after the last byte, so subclasses can append their own fields. The request and response
 * subclasses add the fields that follow RecordDataLength in each layout. PnioWrite walks the
 * blocks inside its length-limited header and keeps the last request header block and the last
 * response header block it finds.
 */
using System;
using PacketDotNet;
using PacketDotNet.Utils.Converters;
using PacketDotNet.Utils;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// Every property reads Header.Bytes at Header.Offset plus a field offset, always big-endian.
    /// </summary>
    public class PnioIODWriteBlock : PnioCmBlock
    {
        private IodBlockHeader _IodBlockHeader;
        private RpcObjectUuid _ArUuid;

        public PnioIODWriteBlock(int offset, int length, byte[] payload) : base(offset, length, payload)
        {
        }

        /// <summary>
        /// IodBlockHeader and ArUuid are created on first use and cached, while the numeric
        /// properties reread the buffer on every access.
        /// </summary>
        public IodBlockHeader IodBlockHeader => _IodBlockHeader ?? (_IodBlockHeader = new IodBlockHeader(Header.Bytes, Header.Offset, PnioConstants.IodBlockHeaderBlockLength));

        public ushort SeqNumber => ByteArrayExtensions.ReadUShort(Header.Bytes, Header.Offset + PnioIODWriteFields.SeqNumOffset, Endianness.BigEndian);

        public RpcObjectUuid ArUuid => _ArUuid ?? (_ArUuid = new RpcObjectUuid(ByteArrayExtensions.ReadBytes(Header.Bytes, Header.Offset + PnioIODWriteFields.AruuidOffset, PnioIODWriteFields.AruuidLength), Endianness.BigEndian));

        public uint Api => ByteArrayExtensions.ReadUInt(Header.Bytes, Header.Offset + PnioIODWriteFields.ApiOffset, Endianness.BigEndian);

        public ushort SlotNumber => ByteArrayExtensions.ReadUShort(Header.Bytes, Header.Offset + PnioIODWriteFields.SlotNumberOffset, Endianness.BigEndian);

        public ushort SubSlotNumber => ByteArrayExtensions.ReadUShort(Header.Bytes, Header.Offset + PnioIODWriteFields.SubSlotNumberOffset, Endianness.BigEndian);

        public ushort Padding1 => ByteArrayExtensions.ReadUShort(Header.Bytes, Header.Offset + PnioIODWriteFields.Padding1Offset, Endianness.BigEndian);

        public ushort Index => ByteArrayExtensions.ReadUShort(Header.Bytes, Header.Offset + PnioIODWriteFields.IndexOffset, Endianness.BigEndian);

        public uint RecordDataLength => ByteArrayExtensions.ReadUInt(Header.Bytes, Header.Offset + PnioIODWriteFields.RecordDataLenOffset, Endianness.BigEndian);

        /// <summary>
        /// Values read big-endian are written in the requested endianness. The header and ArUuid
        /// return their own next offset, and every other step advances offset by the field's
        /// length. The numeric fields add 18 bytes in all (2+4+2+2+2+2+4).
        /// </summary>
        public virtual int Write(byte[] buffer, int startOffset, Endianness endianness)
        {
            var offset = IodBlockHeader.Write(buffer, startOffset, endianness);

            ByteArrayExtensions.Write(buffer, offset, SeqNumber, endianness);
            offset += PnioIODWriteFields.SeqNumLength;

            offset = ArUuid.Write(buffer, offset, endianness);

            ByteArrayExtensions.Write(buffer, offset, Api, endianness);
            offset += PnioIODWriteFields.ApiLength;

            ByteArrayExtensions.Write(buffer, offset, SlotNumber, endianness);
            offset += PnioIODWriteFields.SlotNumberLength;

            ByteArrayExtensions.Write(buffer, offset, SubSlotNumber, endianness);
            offset += PnioIODWriteFields.SubSlotNumberLength;

            ByteArrayExtensions.Write(buffer, offset, Padding1, endianness);
            offset += PnioIODWriteFields.Padding1Length;

            ByteArrayExtensions.Write(buffer, offset, Index, endianness);
            offset += PnioIODWriteFields.IndexLength;

            ByteArrayExtensions.Write(buffer, offset, RecordDataLength, endianness);
            offset += PnioIODWriteFields.RecordDataLenLength;

            return offset;
        }
    }

    /// <summary>
    /// Offsets are relative to the block start, with H the IOD block header length. SeqNumber sits
    /// at H, ArUuid at H+2, Api at H+18, SlotNumber at H+22, SubSlotNumber at H+24, Padding1 at
    /// H+26, Index at H+28 and RecordDataLength at H+30, ending at H+34.
    /// </summary>
    public abstract class PnioIODWriteFields
    {
        public const int BlockHeaderOffset = 0;
        public const int BlockHeaderLength = PnioConstants.IodBlockHeaderBlockLength;

        public const int SeqNumOffset = BlockHeaderOffset + BlockHeaderLength;
        public const int SeqNumLength = 2;

        public const int AruuidOffset = SeqNumOffset + SeqNumLength;
        public const int AruuidLength = 16;

        public const int ApiOffset = AruuidOffset + AruuidLength;
        public const int ApiLength = 4;
        public const int SlotNumberOffset = ApiOffset + ApiLength;
        public const int SlotNumberLength = 2;
        public const int SubSlotNumberOffset = SlotNumberOffset + SlotNumberLength;
        public const int SubSlotNumberLength = 2;
        public const int Padding1Offset = SubSlotNumberOffset + SubSlotNumberLength;
        public const int Padding1Length = 2;
        public const int IndexOffset = Padding1Offset + Padding1Length;
        public const int IndexLength = 2;
        public const int RecordDataLenOffset = IndexOffset + IndexLength;
        public const int RecordDataLenLength = 4;

        /// <summary>
        /// From H+34 the request and response layouts diverge, so the offsets below overlap. A
        /// request has 24 padding bytes and then IM1 data at H+58.
        /// </summary>
        public const int Padding2ReqOffset = RecordDataLenOffset + RecordDataLenLength;
        public const int Padding2ReqLength = 24;
        public const int Im1WriteDataOffset = RecordDataLenOffset + RecordDataLenLength + Padding2ReqLength;
        public const int Im1WriteDataLength = 60;

        /// <summary>
        /// A response has AdditionalValue1 at H+34, AdditionalValue2 at H+36, Status at H+38 and 16
        /// padding bytes at H+42.
        /// </summary>
        public const int AdditionalValue1Offset = RecordDataLenOffset + RecordDataLenLength;
        public const int AdditionalValue1Length = 2;
        public const int AdditionalValue2Offset = AdditionalValue1Offset + AdditionalValue1Length;
        public const int AdditionalValue2Length = 2;
        public const int StatusOffset = AdditionalValue2Offset + AdditionalValue2Length;
        public const int StatusLength = 4;
        public const int Padding2ResOffset = StatusOffset + StatusLength;
        public const int Padding2ResLength = 16;
        /// <summary>
        /// IM2 and IM3 data share the same start, H+58, and differ only in length.
        /// </summary>
        public const int Im2WriteDataOffset = RecordDataLenOffset + RecordDataLenLength + AdditionalValue1Length + AdditionalValue2Length + StatusLength + Padding2ResLength;
        public const int Im2WriteDataLength = 22;

        public const int Im3WriteDataOffset = RecordDataLenOffset + RecordDataLenLength + AdditionalValue1Length + AdditionalValue2Length + StatusLength + Padding2ResLength;
        public const int Im3WriteDataLength = 60;

    }

    /// <summary>
    /// A request header block is the shared fields plus the bytes that follow RecordDataLength.
    /// </summary>
    public class PnioIODWriteReqHeaderBlock : PnioIODWriteBlock
    {

        public PnioIODWriteReqHeaderBlock(byte[] buffer, int offset, int length) : base(offset, length, buffer)
        {
        }

        /// <summary>
        /// Reads only the first 2 bytes at H+34, which is the start of the request padding region.
        /// </summary>
        public ushort Padding2 => ByteArrayExtensions.ReadUShort(Header.Bytes, Header.Offset + PnioIODWriteFields.RecordDataLenOffset + PnioIODWriteFields.RecordDataLenLength, Endianness.BigEndian);

        public override int Write(byte[] buffer, int startOffset, Endianness endianness)
        {
            var offset = base.Write(buffer, startOffset, endianness);

            ByteArrayExtensions.Write(buffer, offset, Padding2, endianness);
            // Advances by 2 to match the ushort just written, not by Padding2ReqLength.
            offset += 2;

            return offset;
        }

        /// <summary>
        /// Serializes big-endian and moves the caller's offset past the written bytes.
        /// </summary>
        public override void WriteToByteArray(byte[] bytes, ref int offset)
        {
            offset = Write(bytes, offset, Endianness.BigEndian);
        }
    }

    public class PnioIODWriteResHeaderBlock : PnioIODWriteBlock
    {
        private PnioCmStatus _Status;

        public PnioIODWriteResHeaderBlock(byte[] buffer, int offset, int length)
            : base(offset, length, buffer)
        {
        }

        public ushort AdditionalValue1 => ByteArrayExtensions.ReadUShort(Header.Bytes, Header.Offset + PnioIODWriteFields.AdditionalValue1Offset, Endianness.BigEndian);

        public ushort AdditionalValue2 => ByteArrayExtensions.ReadUShort(Header.Bytes, Header.Offset + PnioIODWriteFields.AdditionalValue2Offset, Endianness.BigEndian);

        public PnioCmStatus Status
        {
            get
            {
                // Builds the status from the four bytes at StatusOffset in reverse order, last
                // byte first, and caches it, so later changes to those bytes are not seen.
                _Status = _Status ?? new PnioCmStatus(Header.Bytes[Header.Offset + PnioIODWriteFields.StatusOffset + 3],
                                                      Header.Bytes[Header.Offset + PnioIODWriteFields.StatusOffset + 2],
                                                      Header.Bytes[Header.Offset + PnioIODWriteFields.StatusOffset + 1],
                                                      Header.Bytes[Header.Offset + PnioIODWriteFields.StatusOffset]);
                return _Status;
            }
        }

        public ushort Padding2 => ByteArrayExtensions.ReadUShort(Header.Bytes, Header.Offset + PnioIODWriteFields.Padding2ResOffset, Endianness.BigEndian);

        public override int Write(byte[] buffer, int startOffset, Endianness endianness)
        {
            var offset = base.Write(buffer, startOffset, endianness);

            // The write order follows the response layout: AdditionalValue1, AdditionalValue2,
            // Status, then 2 bytes of the padding.
            ByteArrayExtensions.Write(buffer, offset, AdditionalValue1, endianness);
            offset += PnioIODWriteFields.AdditionalValue1Length;

            ByteArrayExtensions.Write(buffer, offset, AdditionalValue2, endianness);
            offset += PnioIODWriteFields.AdditionalValue2Length;

            ByteArrayExtensions.Write(buffer, offset, Status.Status, endianness);
            offset += PnioIODWriteFields.StatusLength;

            ByteArrayExtensions.Write(buffer, offset, Padding2, endianness);
            offset += 2;

            return offset;
        }
    }

    /// <summary>
    /// A packet wrapper for an IO write PDU. Parsing runs in the constructor, and the getters run
    /// it again only if no complete block header was ever found.
    /// </summary>
    public class PnioWrite : Packet
    {
        private PnioIODWriteReqHeaderBlock _PnioIODWriteReqHeader;
        private PnioIODWriteResHeaderBlock _PnioIODWriteResHeader;

        private readonly Endianness _Endianness;
        private readonly uint _Length;
        private bool _IsParsed;

        public PnioWrite(ByteArraySegment bas, uint length, Endianness endianness)
        {
            _Endianness = endianness;
            _Length = length;

            Header = new ByteArraySegment(bas) { Length = (int) _Length };

            ParseBlocks();
        }

        public PnioIODWriteReqHeaderBlock PnioIODWriteReqHeaderBlock
        {
            get
            {
                if (!_IsParsed)
                {
                    ParseBlocks();
                }

                return _PnioIODWriteReqHeader;
            }
            private set => _PnioIODWriteReqHeader = value;
        }

        public PnioIODWriteResHeaderBlock PnioIODWriteResHeaderBlock
        {
            get
            {
                if (!_IsParsed)
                {
                    ParseBlocks();
                }

                return _PnioIODWriteResHeader;
            }
            private set => _PnioIODWriteResHeader = value;
        }

        private void ParseBlocks()
        {
            var bOffset = Header.Offset;

            // The walk is bounded by the declared length or the array end, whichever is smaller;
            // for example, offset 0, length 120 and a 100-byte array give end 100.
            var end = Math.Min(Header.Offset + _Length, Header.Bytes.Length);

            while (bOffset < end)
            {
                // The walk stops on a header that does not fit or a block that overruns end, and
                // blocks found before that are kept.
                if (bOffset + PnioConstants.IodBlockHeaderBlockLength > end)
                {
                    break;
                }

                var iodHeader = new IodBlockHeader(Header.Bytes, bOffset, PnioConstants.IodBlockHeaderBlockLength); 
                // The block spans BlockLength plus 4 bytes, which is also the step to the next
                // block.
                var blockLength = iodHeader.BlockLength + 4;

                if (bOffset + blockLength > end)
                {
                    break;
                }

                var blockType = (CmBlockType) iodHeader.BlockType;
                switch (blockType)
                {
                    case CmBlockType.IodWriteReqHeader:
                        // Each later block of the same type replaces the earlier one, and other
                        // block types are skipped.
                        PnioIODWriteReqHeaderBlock = new PnioIODWriteReqHeaderBlock(Header.Bytes, bOffset, blockLength);
                        break;

                    case CmBlockType.IodWriteResHeader:
                        PnioIODWriteResHeaderBlock = new PnioIODWriteResHeaderBlock(Header.Bytes, bOffset, blockLength);
                        break;
                }
                // This is set after the first complete block of any type, which stops the getters
                // from re-parsing.
                _IsParsed = true;
                bOffset = bOffset + blockLength;
            }
        }
    }
}
