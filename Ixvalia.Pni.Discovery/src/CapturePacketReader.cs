using PacketDotNet;
using PacketDotNet.Utils;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Discovery.Packets;
using DhcpSelectedOption = Ixvalia.Pni.Core.Interfaces.DhcpSelectedOption;
using SharpPcap;
using System.Net;
using System.Net.NetworkInformation;

namespace Ixvalia.Pni.Discovery
{
    public static class CapturePacketReader
    {
        
        /// <summary>
        /// This method reads packet that comes from pcap file and fills the Device instance with device information</summary>
        /// <param name="rawCapture">Packet data that comes from pcap and scanResultDelegate for triggering event with Device instance</param>
        public static void ReadPacket(RawCapture rawCapture, IScanResultDelegate scanResultDelegate)
        {
            // The first parse only filters. Captures that do not contain a PROFINET payload are
            // dropped before any device is built.
            var parsedPacket = Packet.ParsePacket(PacketDotNet.LinkLayers.Ethernet, rawCapture.Data);
            var profinetPacket = (parsedPacket as EthernetPacket)?.Type == EthernetType.Profinet ? new ProfinetPacket(new ByteArraySegment(parsedPacket.PayloadData)) : null;
            if (profinetPacket == null)
            {
                return;
            }

            // The raw data is wrapped again under the link-layer type of the other packet library,
            // so that its EthernetPacket can be built from the same bytes.
            RawCapture rawPacket = new RawCapture(LinkLayers.Ethernet, rawCapture.Timeval, rawCapture.Data);

            IDcpDevice dcpDevice = null;
            var ethernetPacket = new EthernetPacket(new ByteArraySegment(rawPacket.Data));
            if (ethernetPacket.Type == EthernetType.Profinet)  // 0x8892, PROFINET frame
            {
                // The device is built from the source MAC and the blocks of the DCP packet; fields
                // without a block keep the defaults set in GetDcpDeviceInformation.
                dcpDevice = GetDcpDeviceFromEthernetPacket(ethernetPacket, profinetPacket.PayloadPacket as PnDcpPacket);
            }

            if (dcpDevice != null)
            {
                scanResultDelegate.ScanResult(OverallStatus.OperationDataAvailable, dcpDevice, string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// This method extracts device information for Dcp Device information from profinet ethernet packet</summary>
        /// <param name="ethernetPacket">ethernet packet instance</param>
        public static IDcpDevice GetDcpDeviceFromEthernetPacket(EthernetPacket ethernetPacket, PnDcpPacket dcpPacket)
        {
            // The source hardware address of the frame becomes the device MAC, whether or not a
            // DCP packet is given.
            return GetDcpDeviceInformation(dcpPacket, ethernetPacket.SourceHardwareAddress);
        }

        /// <summary>
        ///This method extracts device information for Dcp Device in simplified way
        ///</summary>
        private static IDcpDevice GetDcpDeviceInformation(PnDcpPacket pnDcpPacket, PhysicalAddress mac)
        {
            string deviceVendorValue = string.Empty;
            string nameOfStation = string.Empty;
            IPAddress dcpIpAddress = IPAddress.Any;
            IPAddress dcpGateway = IPAddress.Any;
            IPAddress mask = IPAddress.Any;

            // These values are reported whenever the packet has no matching block. The address
            // defaults to IPAddress.Any, the mode to Static, and the device and vendor ids to the
            // fixed numbers below.
            var dhcpSelectedOption = DhcpSelectedOption.Static;
            ushort deviceId = 2564;
            ushort vendorId = 42;

            //this function is called in case of multicast packet, read all device options from packet
            if (pnDcpPacket?.Metadata != null)
            foreach (var dcpBlockOption in pnDcpPacket.Metadata)
            {
                if (dcpBlockOption.DcpOption == DcpOption.DcpIpOption)
                {
                    if (dcpBlockOption.DcpSuboption == (byte)DcpIpSubOption.IpParameter)
                    {
                        dcpIpAddress = pnDcpPacket.BlockIpParameter.IpAddress;
                        mask = pnDcpPacket.BlockIpParameter.SubnetMask;
                        dcpGateway = pnDcpPacket.BlockIpParameter.StandardGateway;
                        var ipSetOption = pnDcpPacket.BlockIpParameter.BlockQualifier;
                        // Both DHCP and NotSet qualifiers are reported as DHCP. Any other
                        // qualifier leaves the mode as Static.
                        if (ipSetOption == IpSetOption.Dhcp || ipSetOption == IpSetOption.NotSet)
                            dhcpSelectedOption = DhcpSelectedOption.Dhcp;

                    }
                }
                else if (dcpBlockOption.DcpOption == DcpOption.DcpDeviceOption)
                {
                    if (dcpBlockOption.DcpSuboption == (byte)DcpDevicePropsSubOption.DeviceVendor)
                    {
                        deviceVendorValue = pnDcpPacket.BlockManufacturerSpecific.DeviceVendorValue;
                        continue;
                    }

                    if (dcpBlockOption.DcpSuboption == (byte)DcpDevicePropsSubOption.NameOfStation)
                    {
                        nameOfStation = pnDcpPacket.BlockNameOfStation.NameOfStation;
                        continue;
                    }

                    // Device id and vendor id come from the same block, so they are always updated
                    // together.
                    if (dcpBlockOption.DcpSuboption == (byte)DcpDevicePropsSubOption.DeviceId)
                    {
                        deviceId = pnDcpPacket.BlockDeviceId.DeviceId;
                        vendorId = pnDcpPacket.BlockDeviceId.VendorId;
                    }
                }
            }

            return new DcpDevice(deviceVendorValue, nameOfStation, dcpIpAddress, mask, dcpGateway, mac, dhcpSelectedOption, null, null, string.Empty, deviceId, vendorId);
        }
    }
}
