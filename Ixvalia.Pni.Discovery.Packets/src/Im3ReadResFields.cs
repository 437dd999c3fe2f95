/*
 * Im3 record layout: one 54-byte descriptor field starting at offset zero.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public static class Im3ReadResFields
    {
        public const int ImDescriptorPosition = 0x00;
        public const int ImDescriptorLength = 54;
    }
}
