/*
 * Defines the DCP header layout as static sizes and byte positions, each position being the
 * previous one plus the previous field's length. That gives ServiceId 0, ServiceType 1, Xid 2,
 * ResponseDelay 6, DcpDataLength 8, and a 10-byte header.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public class PnDcpFields
    {
        public static readonly int HeaderLength;
        public static readonly int ServiceIdLength;
        public static readonly int ServiceTypeLength;
        public static readonly int XidLength;
        public static readonly int ResponseDelayLength;
        public static readonly int DcpDataLengthLength;
        public static readonly int ServiceIdPosition;
        public static readonly int ServiceTypePosition;
        public static readonly int XidPosition;
        public static readonly int ResponseDelayPosition;
        public static readonly int DcpDataLengthPosition;

        /// <summary>
        /// The assignments must stay in this order, because each position reads lengths and
        /// positions assigned above it. Until assignment a static readonly int is 0, so reordering
        /// would silently shift offsets.
        /// </summary>
        static PnDcpFields()
        {
            ServiceIdLength = 1;
            ServiceTypeLength = 1;
            XidLength = 4;
            ResponseDelayLength = 2;
            DcpDataLengthLength = 2;
            ServiceIdPosition = 0;
            ServiceTypePosition = ServiceIdPosition + ServiceIdLength;
            XidPosition = ServiceTypePosition + ServiceTypeLength;
            ResponseDelayPosition = XidPosition + XidLength;
            DcpDataLengthPosition = ResponseDelayPosition + ResponseDelayLength;
            HeaderLength = ServiceIdLength + ServiceTypeLength + XidLength + ResponseDelayLength + DcpDataLengthLength;
        }
    }
}
