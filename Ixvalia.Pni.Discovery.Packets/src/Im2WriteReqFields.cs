/*
 * Builds an I&M2 write request in a 22-byte buffer: a 6-byte block header followed by a 16-byte
 * installation date. The constructor places the padded date first and writes the header
 * afterwards, and the InstallationDate getter reads the date back out and trims it.
 */
using PacketDotNet.Utils;
using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    public abstract class IM2WriteReqFields
    {
        public const int BlockHeaderOffset = 0x0000;

        public const int BlockHeaderLength = 6;

        public const int InstallationDateOffset = BlockHeaderOffset + BlockHeaderLength;

        public const int InstallationDateLength = 16;

        /// <summary>
        /// 6 + 16 = 22 bytes; the date starts at byte 6.
        /// </summary>
        public const int HeaderLength = BlockHeaderLength + InstallationDateLength;
    }

    public class IM2WriteReqPacket : PnioCmBlock
    {
        private IodBlockHeader _IodBlockHeader;

        /// <summary>
        /// Header must point at the new buffer before InstallationDate is set, because the setter
        /// copies into Header.Bytes.
        /// </summary>
        public IM2WriteReqPacket(string installationDate) : base(0, 0, new byte[0])
        {
            var buffer = new byte[IM2WriteReqFields.HeaderLength];
            Header = new ByteArraySegment(bytes: buffer);
            InstallationDate = installationDate;

            IodBlockHeader.Write(fieldBuffer: Header.Bytes,
                offset: Header.Offset,
                fieldEndianness: Endianness.BigEndian);
        }

        /// <summary>
        /// Created once on first use with type 0x0022 and length 18, which is HeaderLength 22 less
        /// 4.
        /// </summary>
        public IodBlockHeader IodBlockHeader =>
            _IodBlockHeader ?? (_IodBlockHeader = new IodBlockHeader(0x0022, 18, 1, 0));

        public string InstallationDate
        {
            get
            {
                var buffer = Header.Bytes.ReadBytes(offset: Header.Offset + IM2WriteReqFields.InstallationDateOffset,
                    length: IM2WriteReqFields.InstallationDateLength);

                return System.Text.Encoding.ASCII.GetString(buffer).Trim();
            }
            // The date is padded to exactly 16 bytes and written over its whole slot.
            private set =>
                IMDataUtils.GetBytesWithPadding(value, IM2WriteReqFields.InstallationDateLength)
                    .BlockCopy(0, dstArray: Header.Bytes,
                        dstOffset: Header.Offset + IM2WriteReqFields.InstallationDateOffset,
                        count: IM2WriteReqFields.InstallationDateLength);
        }
    }
}
