namespace Ixvalia.Pni.Discovery.Packets.Extensions
{
    public static class ShortExtensions
    {
        /// <summary>
        /// Swaps the two bytes: 0x1234 becomes 0x3412.
        /// </summary>
        public static short ReverseEndianity(this short value)
        {
            return (short) (((value & 0xFF) << 8) | ((value >> 8) & 0xFF));
        }
    }
}
