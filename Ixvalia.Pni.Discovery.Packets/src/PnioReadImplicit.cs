/*
 * Wraps a read-implicit PDU as a packet whose header spans the given length, and decodes its first
 * block as either a request header or a response header, depending on the block type. Parsing runs
 * once in the constructor. The two getters run it again only when it never reached a complete
 * block header, so a packet too short for one keeps returning null from both.
 */
using System;
using PacketDotNet;
using PacketDotNet.Utils.Converters;
using PacketDotNet.Utils;

namespace Ixvalia.Pni.Discovery.Packets
{
    public class PnioReadImplicit : Packet
    {
        private PnioIodReadImplicitReqHeaderBlock _PnioIodReadImplicitReqHeader;
        private PnioIodReadImplicitResHeaderBlock _PnioIodReadImplicitResHeader;
        private readonly Endianness _Endianness;
        private readonly uint _Length;
        private bool _IsParsed;

        public PnioReadImplicit(ByteArraySegment bas, uint length, Endianness endianness)
        {
            _Endianness = endianness;
            _Length = length;

            Header = new ByteArraySegment(bas) { Length = (int)_Length };

            ParseBlocks();
        }

        public PnioIodReadImplicitReqHeaderBlock PnioIodReadImplicitReqHeaderBlock
        {
            get
            {
                if (!_IsParsed)
                {
                    ParseBlocks();
                }

                return _PnioIodReadImplicitReqHeader;
            }
            private set => _PnioIodReadImplicitReqHeader = value;
        }

        public PnioIodReadImplicitResHeaderBlock PnioIodReadImplicitResHeaderBlock
        {
            get
            {
                if (!_IsParsed)
                {
                    ParseBlocks();
                }

                return _PnioIodReadImplicitResHeader;
            }
            private set => _PnioIodReadImplicitResHeader = value;
        }

        private void ParseBlocks()
        {
            var bOffset = Header.Offset;

            // Parsing stops at whichever comes first, the declared length or the end of the array;
            // for example, offset 10, length 60 and a 64-byte array give end 64.
            var end = Math.Min(Header.Offset + _Length, Header.Bytes.Length);

            if (bOffset < end && bOffset + PnioConstants.IodBlockHeaderBlockLength <= end)
            {
                var iodHeader = new IodBlockHeader(Header.Bytes, bOffset, PnioConstants.IodBlockHeaderBlockLength);
                // A block's full size is the header's BlockLength plus 4.
                var blockLength = iodHeader.BlockLength + 4;

                if (bOffset + blockLength <= end)
                {
                    var blockType = (CmBlockType)iodHeader.BlockType;
                    switch (blockType)
                    {
                        case CmBlockType.IodReadReqHeader:
                            PnioIodReadImplicitReqHeaderBlock = new PnioIodReadImplicitReqHeaderBlock(Header.Bytes, bOffset, blockLength);
                            break;

                        case CmBlockType.IodReadResHeader:
                            PnioIodReadImplicitResHeaderBlock = new PnioIodReadImplicitResHeaderBlock(Header.Bytes, bOffset, (int)_Length - blockLength);
                            break;
                    }
                }
                // This is set once a block header was readable, even if the block then overran end
                // or had another type, so neither getter re-parses in those cases.
                _IsParsed = true;
            }
        }
    }
}
