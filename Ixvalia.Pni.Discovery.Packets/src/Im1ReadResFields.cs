/*
 * Im1 record layout: a 32-byte tag function at 0, then a 22-byte tag location at 32, for 54 bytes
 * in total.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public static class Im1ReadResFields
    {
        public const int ImTagFunctionPosition = 0x00;
        public const int ImTagFunctionLength = 32;
        public const int ImTagLocationPosition = ImTagFunctionPosition + ImTagFunctionLength;
        public const int ImTagLocationLength = 22;
    }
}
