/*
 * Im2 record layout: one 16-byte date field starting at offset zero.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public static class Im2ReadResFields
    {
        public const int ImDatePosition = 0x00;
        public const int ImDateLength = 16;
    }
}
