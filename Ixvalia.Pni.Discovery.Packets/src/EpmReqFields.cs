/*
 * Byte layout of an EPM lookup request body. Positions are written as literals rather than derived
 * from the lengths, so changing one field size means updating every later position by hand.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public static class EpmReqFields
    {
        /// <summary>
        /// Each position equals the previous position plus its length: 0+4=4, 4+4=8, 8+16=24,
        /// 24+4=28, 28+16=44, 44+2=46, 46+2=48 and 48+4=52.
        /// </summary>
        public static readonly int InquiryTypePosition = 0;
        public static readonly int EpmObjectReferentIdPosition = 4;
        public static readonly int EpmObjectUuidPosition = 8;

        public static readonly int InterfaceReferentIdPosition = 24;

        public static readonly int InterfaceUuidPosition = 28;

        public static readonly int InterfaceVersionMajorPosition = 44;

        public static readonly int InterfaceVersionMinorPosition = 46;

        public static readonly int VersionOptionPosition = 48;

        public static readonly int HandlePosition = 52;
        /// <summary>
        /// MaxEntries follows the 20-byte handle, at 52 + 20 = 72.
        /// </summary>
        public static readonly int MaxEntriesPosition = 72;



        public static readonly int InquiryTypeLength = 4;
        public static readonly int EpmObjectReferentIdLength = 4;
        public static readonly int EpmObjectUuidLength = 16;
        public static readonly int InterfaceReferentIdLength = 4;
        public static readonly int InterfaceUuidLength = 16;
        public static readonly int InterfaceVersionMajorLength = 2;
        public static readonly int InterfaceVersionMinorLength = 2;
        public static readonly int VersionOptionLength = 4;
        public static readonly int HandleLength = 20;
        public static readonly int MaxEntriesLength = 4;
        



        /// <summary>
        /// Sums to 4+4+16+4+16+2+2+4+20+4 = 76 bytes, which is MaxEntriesPosition plus its 4 bytes.
        /// EpmReqPacket uses it as its header size.
        /// </summary>
        public static readonly int HeaderLength = EpmReqFields.InquiryTypeLength +
                                                  EpmReqFields.EpmObjectReferentIdLength +
                                                  EpmReqFields.EpmObjectUuidLength +
                                                  EpmReqFields.InterfaceReferentIdLength +
                                                  EpmReqFields.InterfaceUuidLength +
                                                  EpmReqFields.InterfaceVersionMajorLength +
                                                  EpmReqFields.InterfaceVersionMinorLength +
                                                  EpmReqFields.VersionOptionLength +
                                                  EpmReqFields.HandleLength +
                                                  EpmReqFields.MaxEntriesLength;
    }
}
