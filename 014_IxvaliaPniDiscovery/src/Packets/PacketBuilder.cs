using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using Ixvalia.Pni.Discovery.Command;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Packets.Extensions;
using Ixvalia.Pni.Discovery.Statics;
using PacketDotNet;
using PacketDotNet.Utils;
using PacketDotNet.Utils.Converters;

namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// Builds the frames of the DCP and RCDP requests. A DCP request is an Ethernet frame with a
    /// priority-only VLAN tag around the DCP PDU: Identify goes to the DCP multicast address with
    /// FrameID 0xFEFE, Get and Set go to the device with FrameID 0xFEFD. An RCDP request is an
    /// IEEE 802.3 frame with the LLC/SNAP header and the RCDP header.
    /// </summary>
    internal static class PacketBuilder
    {
        /// <summary>
        /// BlockQualifier of a Set that the device keeps over a restart.
        /// </summary>
        private const ushort PermanentQualifier = 1;
        /// <summary>
        /// BlockQualifier of the Control 5/6 reset: reset the communication parameters. The 5/5
        /// reset (ResetFactorySettings) carries 0.
        /// </summary>
        private const ushort ResetCommunicationQualifier = 4;
        private const ushort IdentifyResponseDelay = 1;
        private static readonly NumberGenerator _XidGenerator = new NumberGenerator();
        private static readonly NumberGenerator _RcdpSequenceGenerator = new NumberGenerator(1, 0xFFFF);

        public static IPacketBuilder BuildDcpPacket(DcpCommandParameters parameters)
        {
            var device = parameters.DcpDevice;
            var isIdentify = parameters.DcpServiceId == DcpServiceId.Identify;
            var blocks = new List<PnDcpBlock>();
            if (isIdentify)
            {
                // A device with a name is looked for by that name; otherwise every device answers.
                blocks.Add(string.IsNullOrEmpty(device?.NameOfStation)
                    ? new PnDcpBlockAll(DcpOption.All, DcpSubOption.All, 0)
                    : IdentifyNameFilter(device.NameOfStation));
            }
            else
            {
                blocks.AddRange(parameters.DcpOptions.Select(x => parameters.DcpServiceId == DcpServiceId.Set
                    ? SetBlock(x.option, x.subOption, device)
                    : new PnDcpBlock(x.option, x.subOption, 0)));
            }

            var dcpPacket = new PnDcpPacketBuilder(isIdentify ? PnioFrameId.DcpIdentifyRequest : PnioFrameId.DcpGetSet,
                parameters.DcpServiceId, parameters.DcpServiceType, _XidGenerator.NextId,
                isIdentify ? IdentifyResponseDelay : (ushort)0, blocks);
            var destination = isIdentify ? PhysicalAddress.Parse(FixedMacIp.DcpMulticastMac) : device.MacAddress;
            return new EthernetPacketBuilder(parameters.ScanInterface.PhysicalAddress, destination,
                EthernetType.VLanTaggedFrame, new VLanTaggedFramePacketBuilder(dcpPacket));
        }

        public static IPacketBuilder BuildRcdpPacket(RcdpCommandParameters parameters)
        {
            var rcdp = new byte[RcdpV3Fields.HeaderLength];
            var offset = 0;
            rcdp.Write(ref offset, (ushort)rcdp.Length, Endianness.BigEndian);
            rcdp[offset++] = (byte)parameters.ProtocolVersion;
            rcdp.Write(ref offset, (ushort)_RcdpSequenceGenerator.NextId, Endianness.BigEndian);
            rcdp[offset] = (byte)parameters.OperationCode;
            var rcdpPacket = new RcdpV3PacketBuilder(new RcdpV3Packet(new ByteArraySegment(rcdp)));

            var llc = new byte[LlcFields.HeaderLength];
            offset = 0;
            llc[offset++] = LlcConstants.Dsap;
            llc[offset++] = LlcConstants.Ssap;
            llc[offset++] = LlcConstants.ControlField;
            llc.Write(ref offset, LlcConstants.NorneDexIncOrganizationCode, Endianness.BigEndian);
            llc.Write(ref offset, LlcConstants.RcdpProtocolId, Endianness.BigEndian);
            var llcPacket = new RawPacketBuilder(llc, rcdpPacket);

            var destination = parameters.RcdpDevice?.MacAddress ?? PhysicalAddress.Parse(FixedMacIp.RcdpMulticastMac);
            // IEEE 802.3: the type field carries the length of the LLC frame.
            return new EthernetPacketBuilder(parameters.ScanInterface.PhysicalAddress, destination,
                (EthernetType)(llc.Length + rcdp.Length), llcPacket);
        }

        /// <summary>
        /// Identify filter on the name of station: option, suboption, length and the name, with no
        /// BlockQualifier.
        /// </summary>
        private static PnDcpBlock IdentifyNameFilter(string nameOfStation)
        {
            var name = Encoding.UTF8.GetBytes(nameOfStation);
            var values = new byte[2 + name.Length + name.Length % 2];
            var offset = values.Write(0, (ushort)name.Length, Endianness.BigEndian);
            name.BlockCopy(0, values, offset, name.Length);
            return new PnDcpBlockUnknownValues(DcpOption.DeviceProperties, (byte)DcpDevicePropsSubOption.NameOfStation,
                (ushort)name.Length, values);
        }

        /// <summary>
        /// The Set block of an option, carrying the device's wanted value.
        /// </summary>
        private static PnDcpBlock SetBlock(DcpOption option, byte subOption, IDcpDevice device)
        {
            switch (option)
            {
                case DcpOption.Ip:
                    return new PnDcpBlockIpParameter(option, subOption, 14, (IpSetOption)PermanentQualifier,
                        device.IpAddress, device.SubnetMask, device.Gateway);
                case DcpOption.Dhcp:
                    // The enum values of the selected option are the DHCP client-id types on the wire.
                    var dhcpType = (DcpDhcpType)(byte)device.DhcpSelectedOption;
                    var clientIdLength = dhcpType == DcpDhcpType.Mac || string.IsNullOrEmpty(device.ClientId) ? 0 : device.ClientId.Length;
                    return new PnDcpBlockDhcpClientId(option, subOption, (ushort)(6 + clientIdLength), PermanentQualifier,
                        dhcpType, device.ClientId);
                case DcpOption.Control when subOption == (byte)DcpControlSubOption.Signal:
                    // Signal value 0x0100: flash once (about 3 s).
                    return new PnDcpBlockSignal(option, subOption, 4, 0, new byte[] { 0x01, 0x00 });
                case DcpOption.Control:
                    return new PnDcpBlockResetFactorySettings(option, subOption, 2,
                        subOption == (byte)DcpControlSubOption.ResetToFactory ? (ushort)0 : ResetCommunicationQualifier);
                default:
                    return new PnDcpBlockNameOfStation(option, subOption, 0, PermanentQualifier, device.NameOfStation ?? string.Empty);
            }
        }
    }
}
