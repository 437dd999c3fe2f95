/*
 * Splits the record data of an I&M read response into its blocks and keeps each recognised block's
 * content as a typed view over the same byte array, without copying it. The constructor walks the
 * blocks in order. It reads each block header to find where the next block starts and stops at the
 * first header that is too short or runs past the data.
 */
using System;

namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// Record data of an IOD read response: a sequence of blocks, each a block header followed by
    /// its content (I&amp;M0..3, or the I&amp;M0FilterData submodule, module and device blocks).
    /// </summary>
    public class ImReadBlockHeader : PnioCmBlock
    {
        public ImReadBlockHeader(int offset, int length, byte[] payload) : base(offset, length, payload)
        {
            var bOffset = Header.Offset;
            // The walk stops at the segment end or at the array end, whichever comes first; the
            // sum is taken as long so a large length cannot overflow int.
            var end = Math.Min((long) Header.Offset + Header.Length, Header.Bytes.Length);
            while (bOffset + PnioConstants.IodBlockHeaderBlockLength <= end)
            {
                var iodHeader = new IodBlockHeader(Header.Bytes, bOffset, PnioConstants.IodBlockHeaderBlockLength);
                // BlockLength does not count the 2-byte type and 2-byte length fields. For
                // example, BlockLength 56 gives a 60-byte block with 54 content bytes.
                var blockLength = iodHeader.BlockLength + 4;
                // A BlockLength below 2 could not even cover the version bytes, so the walk stops
                // there rather than looping on a block of length 0.
                if (blockLength < PnioConstants.IodBlockHeaderBlockLength || bOffset + blockLength > end)
                {
                    break;
                }

                var contentOffset = bOffset + PnioConstants.IodBlockHeaderBlockLength;
                var contentLength = blockLength - PnioConstants.IodBlockHeaderBlockLength;
                // Block types not listed here are skipped. A later block of a listed type replaces
                // an earlier one.
                switch ((CmBlockType) iodHeader.BlockType)
                {
                    case CmBlockType.Im0:
                        Im0ReadRes = new Im0ReadRes(contentOffset, contentLength, Header.Bytes);
                        break;
                    case CmBlockType.Im1:
                        Im1ReadRes = new Im1ReadRes(contentOffset, contentLength, Header.Bytes);
                        break;
                    case CmBlockType.Im2:
                        Im2ReadRes = new Im2ReadRes(contentOffset, contentLength, Header.Bytes);
                        break;
                    case CmBlockType.Im3:
                        Im3ReadRes = new Im3ReadRes(contentOffset, contentLength, Header.Bytes);
                        break;
                    case CmBlockType.Im0FilterDataDeviceHeader:
                        Im0FilterDataDevice = new Im0FilterDataDevice(contentOffset, contentLength, Header.Bytes);
                        break;
                }

                bOffset += blockLength;
            }
        }

        /// <summary>
        /// Each of these stays null when the data held no block of its type.
        /// </summary>
        public Im0ReadRes Im0ReadRes { get; }

        public Im1ReadRes Im1ReadRes { get; }

        public Im2ReadRes Im2ReadRes { get; }

        public Im3ReadRes Im3ReadRes { get; }

        public Im0FilterDataDevice Im0FilterDataDevice { get; }
    }
}
