/*
 * Builds an I&M1 write request in its own 60-byte buffer: a 6-byte block header, a 32-byte plant
 * designation and a 22-byte location identifier. The constructor first allocates that buffer, then
 * pads each string into its slot, and finally writes the block header at offset 0. The getters
 * read the text back out of the buffer. WriteToByteArray serializes the header and both fields
 * into a caller's array and advances the caller's offset past them.
 */
using PacketDotNet.Utils;
using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    public abstract class IM1WriteReqFields
    {
        public const int BlockHeaderOffset = 0x0000;
        public const int BlockHeaderLength = 6;
        /// <summary>
        /// The plant designation starts at byte 6, right after the block header.
        /// </summary>
        public const int PlantDesignationOffset = BlockHeaderOffset + BlockHeaderLength;
        public const int PlantDesignationLength = 32;
        /// <summary>
        /// 6 + 32 = 38, where the location identifier starts.
        /// </summary>
        public const int LocationIdentifierOffset = PlantDesignationOffset + PlantDesignationLength;
        public const int LocationIdentifierLength = 22;
        /// <summary>
        /// 6 + 32 + 22 = 60 bytes in total.
        /// </summary>
        public const int HeaderLength = BlockHeaderLength + PlantDesignationLength + LocationIdentifierLength;
    }

    public class IM1WriteReqPacket : PnioCmBlock
    {
        private IodBlockHeader _IodBlockHeader;

        /// <summary>
        /// The base is given an empty array, and Header is replaced before the setters run, because
        /// both setters copy into Header.Bytes.
        /// </summary>
        public IM1WriteReqPacket(string plantDesignation, string locationIdentifier) : base(0, 0, new byte[0])
        {
            var buffer = new byte[IM1WriteReqFields.HeaderLength];
            Header = new ByteArraySegment(bytes: buffer);
            PlantDesignation = plantDesignation;
            LocationIdentifier = locationIdentifier;

            // Writes the block header into the first 6 bytes of the new buffer, ahead of the two
            // text fields already placed there.
            IodBlockHeader.Write(fieldBuffer: Header.Bytes,
                offset: Header.Offset,
                fieldEndianness: Endianness.BigEndian);
        }

        /// <summary>
        /// Created once on first use with type 0x0021 and length 56, which is HeaderLength 60 less
        /// 4.
        /// </summary>
        public IodBlockHeader IodBlockHeader =>
            _IodBlockHeader ?? (_IodBlockHeader = new IodBlockHeader(0x0021, 56, 1, 0));


        public string PlantDesignation
        {
            get
            {
                var buffer = Header.Bytes.ReadBytes(offset: Header.Offset +
                                                            IM1WriteReqFields.PlantDesignationOffset,
                    length: IM1WriteReqFields.PlantDesignationLength);

                // The fixed 32-byte slot is decoded and trimmed, so padding does not appear in the
                // returned text.
                return System.Text.Encoding.ASCII.GetString(buffer).Trim();
            }
            // The value is padded to exactly 32 bytes and copied over the whole slot, replacing
            // any earlier contents.
            private set =>
                IMDataUtils.GetBytesWithPadding(value, IM1WriteReqFields.PlantDesignationLength)
                    .BlockCopy(0, dstArray: Header.Bytes,
                        dstOffset: Header.Offset + IM1WriteReqFields.PlantDesignationOffset,
                        count: IM1WriteReqFields.PlantDesignationLength);
        }

        public string LocationIdentifier
        {
            get
            {
                var buffer = Header.Bytes.ReadBytes(offset: Header.Offset +
                                                            IM1WriteReqFields.LocationIdentifierOffset,
                    length: IM1WriteReqFields.LocationIdentifierLength);

                return System.Text.Encoding.ASCII.GetString(buffer).Trim();
            }
            private set
            {
                IMDataUtils.GetBytesWithPadding(value, IM1WriteReqFields.LocationIdentifierLength)
                    .BlockCopy(0, dstArray: Header.Bytes,
                        dstOffset: Header.Offset + IM1WriteReqFields.LocationIdentifierOffset,
                        count: IM1WriteReqFields.LocationIdentifierLength);
            }
        }

        public override void WriteToByteArray(byte[] bytes, ref int offset)
        {
            // Write returns the offset just past the header, and the text fields are laid out from
            // there.
            offset = IodBlockHeader.Write(fieldBuffer: bytes, offset: offset, fieldEndianness: Endianness.BigEndian);

            // The field is rebuilt from the trimmed getter value, so leading or trailing spaces
            // given to the constructor do not reach the output.
            var plantDesignationWithPadding =
                IMDataUtils.GetBytesWithPadding(value: PlantDesignation, length: IM1WriteReqFields
                    .PlantDesignationLength);
            plantDesignationWithPadding.BlockCopy(0, dstArray: bytes, dstOffset: offset,
                count: IM1WriteReqFields.PlantDesignationLength);

            offset += IM1WriteReqFields.PlantDesignationLength;

            var locationIdentifierWithPadding =
                IMDataUtils.GetBytesWithPadding(value: LocationIdentifier, length: IM1WriteReqFields
                    .LocationIdentifierLength);
            locationIdentifierWithPadding.BlockCopy(0, dstArray: bytes, dstOffset: offset,
                count: IM1WriteReqFields.LocationIdentifierLength);

            // Leaves offset 60 bytes past where it started; the caller's array needs that much
            // room from the starting offset.
            offset += IM1WriteReqFields.LocationIdentifierLength;
        }
    }
}
