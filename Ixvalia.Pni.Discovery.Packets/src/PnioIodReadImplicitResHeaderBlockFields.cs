/*
 * Implicit read response header offsets: two 2-byte additional values, at 40 and 42.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public static class PnioIodReadImplicitResHeaderBlockFields
    {
        public const int AdditionalValue1Position = 40;
        public const int AdditionalValue2Position = AdditionalValue1Position + AdditionalValue1Length;
        /// <summary>
        /// The padding spans bytes 38 through 57, which covers both additional values at 40 through
        /// 43.
        /// </summary>
        public const int Padding2Position = 38; // this field actually overlaps with AdditionalValue1Position

        public const int AdditionalValue1Length = 2;
        public const int AdditionalValue2Length = 2;
        public const int Padding2Length = 20;
    }
}
