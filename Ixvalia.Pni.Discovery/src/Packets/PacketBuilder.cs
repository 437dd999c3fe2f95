using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using Ixvalia.Pni.Discovery.Command;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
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
    /// IEEE 802.3 frame with the LLC/SNAP header and the RCDP header, and for a Get or Set the SNMP variables.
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
            // A Get or a Set carries its SNMP variables after the header, in the form SnmpV2Pdu reads them.
            var snmp = parameters.OperationCode == RcdpOperationCode.Snmp ? SnmpVariables(parameters) : new byte[0];
            var rcdp = new byte[RcdpV3Fields.HeaderLength];
            var offset = 0;
            rcdp.Write(ref offset, (ushort)(rcdp.Length + snmp.Length), Endianness.BigEndian);
            rcdp[offset++] = (byte)parameters.ProtocolVersion;
            rcdp.Write(ref offset, (ushort)_RcdpSequenceGenerator.NextId, Endianness.BigEndian);
            rcdp[offset] = (byte)parameters.OperationCode;
            var rcdpPacket = new RcdpV3PacketBuilder(new RcdpV3Packet(new ByteArraySegment(rcdp)) { PayloadData = snmp });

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
                (EthernetType)(llc.Length + rcdp.Length + snmp.Length), llcPacket);
        }

        /// <summary>
        /// The SNMP variable bindings of the sub-commands, a BER SEQUENCE of SEQUENCE { OBJECT IDENTIFIER, value }:
        /// a Get asks for each OID with NULL, a Set carries the device's wanted value. An identification has none.
        /// </summary>
        private static byte[] SnmpVariables(RcdpCommandParameters parameters)
        {
            var isSet = parameters.Command == RcdpControlCommand.Set;
            var bindings = parameters.SubCommands.SelectMany(x => SnmpBindings(x, parameters.RcdpDevice))
                .SelectMany(x => Ber(0x30, Ber(0x06, Oid(x.oid)).Concat(isSet ? x.value : Ber(0x05)).ToArray())).ToArray();
            return bindings.Length == 0 ? bindings : Ber(0x30, bindings);
        }

        /// <summary>
        /// The OIDs of a sub-command and, for a Set, their BER values: IP address, name, contact and location of
        /// the device; the LED flashes while DeviceCommIdentify is 300 and stops at 0 (what RcdpOperatingUnit checks).
        /// </summary>
        private static IEnumerable<(string oid, byte[] value)> SnmpBindings(RcdpControlSubCommand subCommand, IRcdpDevice device)
        {
            switch (subCommand)
            {
                case RcdpControlSubCommand.Snmp:
                    return typeof(RcdpV3DiscoveryOid).GetFields().Select(x => ((string)x.GetRawConstantValue(), (byte[])null));
                case RcdpControlSubCommand.IpAddress:
                    return new[] { (RcdpV3DiscoveryOid.IpAddress, Ber(0x40, device.IpAddress.GetAddressBytes())),
                        (RcdpV3DiscoveryOid.SubnetMask, Ber(0x40, device.SubnetMask.GetAddressBytes())),
                        (RcdpV3DiscoveryOid.DefaultGateway, Ber(0x40, device.Gateway.GetAddressBytes())) };
                case RcdpControlSubCommand.SystemName:
                    return new[] { (RcdpV3DiscoveryOid.SystemName, Ber(0x04, Encoding.UTF8.GetBytes(device.SystemName ?? string.Empty))) };
                case RcdpControlSubCommand.SystemContact:
                    return new[] { (RcdpV3DiscoveryOid.SystemContact, Ber(0x04, Encoding.UTF8.GetBytes(device.SystemContact ?? string.Empty))) };
                case RcdpControlSubCommand.SystemLocation:
                    return new[] { (RcdpV3DiscoveryOid.SystemLocation, Ber(0x04, Encoding.UTF8.GetBytes(device.SystemLocation ?? string.Empty))) };
                case RcdpControlSubCommand.FlashLedStart:
                case RcdpControlSubCommand.FlashLedStop:
                    return new[] { (RcdpV3DiscoveryOid.DeviceCommIdentify,
                        Ber(0x02, subCommand == RcdpControlSubCommand.FlashLedStart ? new byte[] { 0x01, 0x2C } : new byte[] { 0 })) };
                default:
                    return new (string, byte[])[0];
            }
        }

        /// <summary>
        /// BER tag, length (short form, or long form from 128 bytes on) and contents.
        /// </summary>
        private static byte[] Ber(byte tag, params byte[] contents) => new[] { tag }
            .Concat(contents.Length < 0x80 ? new[] { (byte)contents.Length } : new byte[] { 0x82, (byte)(contents.Length >> 8), (byte)contents.Length })
            .Concat(contents).ToArray();

        /// <summary>
        /// BER contents of an OBJECT IDENTIFIER: 40 * first + second, then each number in base 128, high bit on all
        /// bytes but the last.
        /// </summary>
        private static byte[] Oid(string oid)
        {
            var ids = oid.Split('.').Select(uint.Parse).ToList();
            return new[] { ids[0] * 40 + ids[1] }.Concat(ids.Skip(2)).SelectMany(id => Enumerable.Range(0, 5).Reverse()
                .Where(i => i == 0 || id >> (7 * i) != 0).Select(i => (byte)((id >> (7 * i)) & 0x7F | (i > 0 ? 0x80 : 0)))).ToArray();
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
