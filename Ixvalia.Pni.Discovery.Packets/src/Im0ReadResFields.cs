/*
 * Byte offsets and lengths of the fields in an Im0 read response record. Each position is the
 * previous position plus that field's length, so the fields pack back to back with no gaps, and
 * changing any length shifts every later position.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public static class Im0ReadResFields
    {
        public const int VendorIdHighPosition = 0x00;
        public const int VendorIdHighLength = 0x01;
        public const int VendorIdLowPosition = 0x01;
        public const int VendorIdLowLength = 0x01;
        public const int OrderIdPosition = 0x02;
        public const int OrderIdLength = 20;
        /// <summary>
        /// The serial number starts at 2 + 20 = 22, after the two vendor id bytes and the order id.
        /// </summary>
        public const int ImSerialNumberPosition = OrderIdPosition + OrderIdLength;
        public const int ImSerialNumberLength = 16;
        public const int ImHardwareRevisionPosition = ImSerialNumberPosition + ImSerialNumberLength;
        public const int ImHardwareRevisionLength = 2;
        public const int ImRevisionPrefixPosition = ImHardwareRevisionPosition + ImHardwareRevisionLength;
        public const int ImRevisionPrefixLength = 1;
        public const int ImSwRevisionFunctionalEnhancementPosition = ImRevisionPrefixPosition + ImRevisionPrefixLength;
        public const int ImSwRevisionFunctionalEnhancementLength = 1;
        public const int ImSwRevisionBugFixPosition =
            ImSwRevisionFunctionalEnhancementPosition + ImSwRevisionFunctionalEnhancementLength;

        public const int ImSwRevisionBugFixLength = 1;

        public const int ImSwRevisionInternalChangePosition = ImSwRevisionBugFixPosition + ImSwRevisionBugFixLength;
        public const int ImSwRevisionInternalChangeLength = 1;
        /// <summary>
        /// The revision counter lands at 44, after the four one-byte revision fields at 40 through
        /// 43.
        /// </summary>
        public const int ImRevisionCounterPosition =
            ImSwRevisionInternalChangePosition + ImSwRevisionInternalChangeLength;

        public const int ImRevisionCounterLength = 2;
        public const int ImProfileIdPosition = ImRevisionCounterPosition + ImRevisionCounterLength;
        public const int ImProfileIdLength = 2;
        public const int ImProfileSpecificTypePosition = ImProfileIdPosition + ImProfileIdLength;
        public const int ImProfileSpecificTypeLength = 2;
        public const int ImVersionMajorPosition = ImProfileSpecificTypePosition + ImProfileSpecificTypeLength;
        public const int ImVersionMajorLength = 1;
        public const int ImVersionMinorPosition = ImVersionMajorPosition + ImVersionMajorLength;
        public const int ImVersionMinorLength = 1;
        /// <summary>
        /// The supported field sits at 52 and ends the record at byte 54, which is the total length
        /// of the laid-out fields.
        /// </summary>
        public const int ImSupportedPosition = ImVersionMinorPosition + ImVersionMinorLength;
        public const int ImSupportedLength = 2;
    }
}
