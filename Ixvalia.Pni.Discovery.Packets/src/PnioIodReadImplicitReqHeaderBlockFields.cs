/*
 * Implicit read request header offsets: a 16-byte target AR UUID at 40, then 8 padding bytes at
 * 56, ending at 64.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public static class PnioIodReadImplicitReqHeaderBlockFields
    {
        public const int TargetArUuidPosition = 40;
        public const int Padding2Position = TargetArUuidPosition + TargetArUuidLength;

        public const int TargetArUuidLength = 16;
        public const int Padding2Length = 8;
    }
}
