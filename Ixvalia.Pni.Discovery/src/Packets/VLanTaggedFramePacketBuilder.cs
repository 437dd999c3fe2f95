using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Utils;
using System;

namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// IEEE 802.1Q virtual tagged frame builder.
    /// </summary>
    public class VLanTaggedFramePacketBuilder : IPacketBuilder
    {
        /// <summary>
        /// _Identifier is never assigned here, so the VLAN identifier bits stay zero and every
        /// frame carries VLAN ID 0, which marks a priority-only tag.
        /// </summary>
        private static ushort _Identifier;

        private readonly PacketDotNet.Ieee8021QPacket _VLanTaggedFramePacket;

        /// <summary>
        /// The constructor initializes a new instance of the <see cref="VLanTaggedFramePacketBuilder"/> class.
        /// </summary>
        /// <param name="payloadPacket">payload packet of VLAN packet.</param>
        /// <param name="priorityCode">priority code of VLAN packet.</param>
        /// <param name="canonicalFormatIndicator">canonical format indicator of VLAN packet.</param>
        public VLanTaggedFramePacketBuilder(IPacketBuilder payloadPacket,
                                            PacketDotNet.IeeeP8021PPriority priorityCode = 0,
                                            bool canonicalFormatIndicator = false)
        {
            PayloadPacket = payloadPacket;
            // The tag header must be built before PayloadData is assigned, because the payload is
            // stored after the four tag bytes.
            _VLanTaggedFramePacket = new PacketDotNet.Ieee8021QPacket(BuildPacketStructure(priorityCode, canonicalFormatIndicator));
            // The payload is built once, here, so later changes to the payload builder do not
            // reach the bytes returned by BuildPacket.
            _VLanTaggedFramePacket.PayloadData = PayloadPacket.BuildPacket();
        }

        /// <summary>
        /// Property to get the payload packet of IEEE 802.1Q packet.
        /// </summary>
        public IPacketBuilder PayloadPacket { get; }

        /// <summary>
        /// Build the packet bytes from the packet builder.
        /// </summary>
        /// <returns>byte array.</returns>
        public byte[] BuildPacket()
        {
            return _VLanTaggedFramePacket.Bytes;
        }

        /// <summary>
        /// Build the packet segment from the parameters.
        /// </summary>
        /// <param name="priorityCode"> passed by user. </param>
        /// <param name="canonicalFormatIndicator"> passed by user. </param>
        /// <returns> ByteArraySegment. </returns>
        private PacketDotNet.Utils.ByteArraySegment BuildPacketStructure(PacketDotNet.IeeeP8021PPriority priorityCode, bool canonicalFormatIndicator)
        {
            // The tag control word is priority in bits 15 to 13, the format indicator in bit 12
            // and the identifier in bits 11 to 0. For example, priority 6 with the indicator clear
            // and identifier 0 gives 0xC000.
            ushort flags = 0x0000;

            //set priority bytes
            flags |= (ushort)((((ushort)priorityCode) & 0x7) << 13);

            //set reserve bytes to zero
            flags &= 0xF000;

            //set identifier
            flags |= (ushort)(_Identifier & 0x0FFF);

            //reset reserve bytes
            flags &= 0xEFFF;

            //set canonical format indicator
            flags |= (ushort)((canonicalFormatIndicator ? 0x0001 : 0x0000) << 12);

            //Create Payload
            return new PacketDotNet.Utils.ByteArraySegment(BytesUtils.BuildBytes
                (
                  PacketDotNet.Utils.Converters.Endianness.BigEndian,
                  flags,
                  //Ethernet Type of PROFINET
                  (ushort)PacketDotNet.EthernetType.Profinet
                ));
        }

    }
}
