/*
 * Lays out an I&M3 write request: a 6-byte block header, then 54 bytes of additional info starting
 * at byte 6, making 60 bytes in all.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public abstract class IM3WriteReqFields
    {
        public const int BlockHeaderOffset = 0x0000;
        public const int BlockHeaderLength = 6;
        public const int AdditionalInfoOffset = BlockHeaderOffset + BlockHeaderLength;
        public const int AdditionalInfoLength = 54;
        public const int HeaderLength = BlockHeaderLength + AdditionalInfoLength;
    }
}
