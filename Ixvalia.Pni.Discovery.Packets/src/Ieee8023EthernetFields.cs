/*
 * Byte layout of an IEEE 802.3 frame header, where the field at byte 12 holds a length rather than
 * an EtherType.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public static class Ieee8023EthernetFields
    {
        public static readonly int DestinationMacPosition = 0;
        public static readonly int MacAddressLength = 6;
        /// <summary>
        /// The source address starts right after the 6-byte destination, at position 6.
        /// </summary>
        public static readonly int SourceMacPosition = Ieee8023EthernetFields.MacAddressLength;
        public static readonly int PacketLengthLength = Ieee8023EthernetFields.MacAddressLength * 2;
        public static readonly int PacketLengthPosition = 12;
        public static readonly int HeaderLength = Ieee8023EthernetFields.PacketLengthPosition +
                                                  Ieee8023EthernetFields.PacketLengthLength;
    }
}
