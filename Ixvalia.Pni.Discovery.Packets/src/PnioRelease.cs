/*
 * Decodes release blocks. PnioIODReleaseBlock reads its fields on demand from the shared byte
 * array at the offsets given by PnioIODReleaseFields. PnioRelease walks the blocks in its
 * length-limited header and keeps a PnioIODReleaseBlock for each release request or response it
 * finds. Blocks are stepped over by BlockLength plus 4 until a header or a block would run past
 * the end, and when several release blocks appear the last one is kept.
 */
using System;
using PacketDotNet;
using PacketDotNet.Utils.Converters;
using PacketDotNet.Utils;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    public class PnioIODReleaseBlock : PnioCmBlock
    {
        private IodBlockHeader _IodBlockHeader;
        private RpcObjectUuid _ArUuid;
        private PnioControlCommand _ControlCommand;

        public PnioIODReleaseBlock(byte[] payload, int offset, int length) : base(offset, length, payload)
        {
        }

        /// <summary>
        /// The header, ArUuid and ControlCommand are built on first access and cached. The ushort
        /// properties reread the buffer on every access, so they reflect later changes to the bytes
        /// while the cached objects do not.
        /// </summary>
        public IodBlockHeader IodBlockHeader => _IodBlockHeader ?? (_IodBlockHeader = new IodBlockHeader(Header.Bytes, Header.Offset, PnioConstants.IodBlockHeaderBlockLength));

        public ushort Reserved1 => ByteArrayExtensions.ReadUShort(Header.Bytes, Header.Offset + PnioIODReleaseFields.Reserved1Offset, Endianness.BigEndian);

        public RpcObjectUuid ArUuid => _ArUuid ?? (_ArUuid = new RpcObjectUuid(ByteArrayExtensions.ReadBytes(Header.Bytes, Header.Offset + PnioIODReleaseFields.AruuidOffset, PnioIODReleaseFields.AruuidLength), Endianness.BigEndian));

        public ushort SessionKey => ByteArrayExtensions.ReadUShort(Header.Bytes, Header.Offset + PnioIODReleaseFields.SessionKeyOffset, Endianness.BigEndian);

        public ushort Reserved2 => ByteArrayExtensions.ReadUShort(Header.Bytes, Header.Offset + PnioIODReleaseFields.Reserved2Offset, Endianness.BigEndian);

        public PnioControlCommand ControlCommand => _ControlCommand ?? (_ControlCommand = new PnioControlCommand(ByteArrayExtensions.ReadUShort(Header.Bytes, Header.Offset + PnioIODReleaseFields.ControlCommandOffset, Endianness.BigEndian)));

        public ushort ControlBlockProperties => ByteArrayExtensions.ReadUShort(Header.Bytes, Header.Offset + PnioIODReleaseFields.ControlBlockPropertiesOffset, Endianness.BigEndian);

    }

    /// <summary>
    /// Offsets are relative to the block start and chained, each field following the previous one.
    /// With header length H, Reserved1 sits at H, ArUuid at H+2, SessionKey at H+18, Reserved2 at
    /// H+20, ControlCommand at H+22 and ControlBlockProperties at H+24, for H+26 bytes in all.
    /// </summary>
    public abstract class PnioIODReleaseFields
    {
        public const int BlockHeaderOffset = 0;
        public const int BlockHeaderLength = PnioConstants.IodBlockHeaderBlockLength;
        public const int Reserved1Offset = BlockHeaderOffset + BlockHeaderLength;
        public const int Reserved1Length = 2;
        public const int AruuidOffset = Reserved1Offset + Reserved1Length;
        public const int AruuidLength = 16;
        public const int SessionKeyOffset = AruuidOffset + AruuidLength;
        public const int SessionKeyLength = 2;
        public const int Reserved2Offset = SessionKeyOffset + SessionKeyLength;
        public const int Reserved2Length = 2;
        public const int ControlCommandOffset = Reserved2Offset + Reserved2Length;
        public const int ControlCommandLength = 2;
        public const int ControlBlockPropertiesOffset = ControlCommandOffset + ControlCommandLength;
        public const int ControlBlockPropertiesLength = 2;
    }

    public class PnioRelease : Packet
    {
        private readonly uint _Length;
        private PnioIODReleaseBlock _PnioIODReleaseBlock;
        private readonly Endianness _Endianness;
        private bool _IsParsed;

        public PnioRelease(ByteArraySegment bas, uint length, Endianness endianness)
        {
            _Endianness = endianness;
            _Length = length;

            Header = new ByteArraySegment(bas) { Length = (int)_Length };

            ParseBlocks();
        }

        public PnioIODReleaseBlock PnioIODReleaseBlock
        {
            get
            {
                if (_IsParsed)
                {
                    ParseBlocks();
                }

                return _PnioIODReleaseBlock;
            }
            private set => _PnioIODReleaseBlock = value;
        }

        private void ParseBlocks()
        {
            var bOffset = Header.Offset;

            // end is the smaller of the declared length's limit and the array end, so a short
            // capture cuts the walk short instead of reading past the array.
            var end = Math.Min(Header.Offset + _Length, Header.Bytes.Length);

            while (bOffset < end)
            {
                // A partial header or a block that overruns end stops the walk and leaves any
                // earlier block in place.
                if (bOffset + PnioConstants.IodBlockHeaderBlockLength > end)
                {
                    break;
                }

                var iodHeader = new IodBlockHeader(Header.Bytes, bOffset, PnioConstants.IodBlockHeaderBlockLength);
                var blockLength = iodHeader.BlockLength + 4;

                if (bOffset + blockLength > end)
                {
                    break;
                }

                var blockType = (CmBlockType)iodHeader.BlockType;
                switch (blockType)
                {
                    case CmBlockType.IodReleaseReq:
                    case CmBlockType.IodReleaseRes:
                        // Each matching block replaces the previous one, so with two release
                        // blocks the second is kept.
                        PnioIODReleaseBlock = new PnioIODReleaseBlock(Header.Bytes, bOffset, blockLength);
                        break;
                }
                // This is set once any complete block has been seen, whatever its type.
                _IsParsed = true;
                bOffset = bOffset + blockLength;
            }
        }
    }
}
