/*
 * Byte layout of the 8-byte LLC header that LlcPacket reads.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public static class LlcFields
    {
        public static readonly int DsapPosition = 
            0;
        public static readonly int SsapPosition =
            1;
        public static readonly int ControlFieldPosition =
            2;
        /// <summary>
        /// The organization code spans bytes 3 to 5, which is why the protocol id starts at 6.
        /// </summary>
        public static readonly int OrganizationCodePosition =
            3;
        public static readonly int ProtocolIdPosition =
            6;

        public static readonly int DsapLength = 1;
        public static readonly int SsapLength = 1;
        public static readonly int ControlFieldLength = 1;
        public static readonly int OrganizationCodeLength = 3;
        public static readonly int ProtocolIdLength = 2;
        /// <summary>
        /// Sums to 1 + 1 + 1 + 3 + 2 = 8 bytes, the size LlcPacket gives its header before the
        /// payload starts.
        /// </summary>
        public static readonly int HeaderLength = LlcFields.DsapLength +
                                                  LlcFields.SsapLength +
                                                  LlcFields.ControlFieldLength +
                                                  LlcFields.OrganizationCodeLength +
                                                  LlcFields.ProtocolIdLength;
    }
}
