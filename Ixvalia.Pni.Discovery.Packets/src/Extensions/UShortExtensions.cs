/*
 * Reverses ushort byte order through the short extension, casting the bits through unchanged.
 */
namespace Ixvalia.Pni.Discovery.Packets.Extensions
{
    public static class UShortExtensions
    {
        public static ushort ReverseEndianity(this ushort value)
        {
            return (ushort) ((short) value).ReverseEndianity();
        }
    }
}
