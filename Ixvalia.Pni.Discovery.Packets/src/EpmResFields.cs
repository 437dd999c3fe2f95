/*
 * Byte layout of the fixed front of an EPM lookup response: a 20-byte context handle followed by
 * four 4-byte counters.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public static class EpmResFields
    {
        public static readonly int HandlePosition = 0;
        public static readonly int NumberOfEntriesPosition = 20;
        public static readonly int MaxCountPosition = 24;
        public static readonly int OffsetPosition = 28;
        /// <summary>
        /// Positions 0, 20, 24, 28 and 32 follow from the lengths, and HeaderLength is 20 + 4 + 4 +
        /// 4 + 4 = 36.
        /// </summary>
        public static readonly int ActualCountPosition = 32;

        public static readonly int HandleLength = 20;
        public static readonly int NumberOfEntriesLength = 4;
        public static readonly int MaxCountLength = 4;
        public static readonly int OffsetLength = 4;
        public static readonly int ActualCountLength = 4;

        public static readonly int HeaderLength = EpmResFields.HandleLength + EpmResFields.NumberOfEntriesLength + 
            EpmResFields.MaxCountLength + EpmResFields.OffsetLength + EpmResFields.ActualCountLength;
    }
}
