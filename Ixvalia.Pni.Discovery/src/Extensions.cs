/*
 * Extension helpers for the discovery code. They copy the fields of a received RCDP or PN-DCP
 * packet onto a device object, convert IPv4 addresses to and from a plain number, and map a
 * PROFIBUS baud rate to a display label and a byte code. ToUint and Reverse are paired: ToUint
 * gives a big-endian number that can be incremented, and Reverse swaps its bytes before it is
 * handed to an IPAddress.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Discovery.Packets;
using DhcpSelectedOption = Ixvalia.Pni.Core.Interfaces.DhcpSelectedOption;

namespace Ixvalia.Pni.Discovery
{
    public static class Extensions
    {
        /// <summary>
        /// Display labels that ToTuple pairs with the matching ProfibusBaudrate members.
        /// </summary>
        public const string NinePointSixKbps = "9.6 kbps";
        public const string NineteenPointTwoKbps = "19.2 kbps";
        public const string FortyFivePointFourFivKbps = "45.45 (31.25) kbps";
        public const string NinetyThreePointSevenFiveKbps = "93.75 kbps";
        public const string OneEightySevenPointFiveKbps = "187.5 kbps";
        public const string FiveHundredKbps = "500 kbps";
        public const string OnePointFiveMbps = "1.5 Mbps";
        public const string ThreeMbps = "3 Mbps";
        public const string SixMbps = "6 Mbps";
        public const string TwelveMbps = "12 Mbps";

        /// <summary>
        /// Update RCDP device information.
        /// </summary>
        /// <param name="rcdpDevice"></param>
        /// <param name="rcdpPacket"></param>
        public static void UpdateRcdpDeviceInformation(this IRcdpDevice rcdpDevice, RcdpV3Packet rcdpPacket)
        {
            // Arguments are passed by position, so this order has to match the parameter list of
            // InitializeDeviceDetails one for one.
            rcdpDevice.InitializeDeviceDetails(rcdpPacket.DevicePendingBootSwVersion, rcdpPacket.SystemName, rcdpPacket.SystemLocation, rcdpPacket.DevicePendingMainSwVersion, rcdpPacket.SystemContact, rcdpPacket.SystemDescription, rcdpPacket.DeviceBootSwVersion, rcdpPacket.DeviceCommIdentify, rcdpPacket.DeviceMainSwVersion, rcdpPacket.DeviceSerialNumber, rcdpPacket.DeviceCfgRevision, rcdpPacket.IpAddress, rcdpPacket.SubnetMask, rcdpPacket.DefaultGateway, rcdpPacket.SequenceNumber);
        }

        /// <summary>
        /// Updates the DCP additional parameters.
        /// </summary>
        /// <param name="dcpDevice">The DCP device.</param>
        /// <param name="dcpPacket">The PN DCP packet.</param>
        public static void UpdateDhcpParametersDcpDevice(this IDcpDevice dcpDevice, PnDcpPacket dcpPacket)
        {
            var dhcpOptions = dcpPacket.BlockDhcpOption;
            var pbusOptions = dcpPacket.BlockProfibusParameters;
            var dhcpSelectedOption = DhcpSelectedOption.Unknown;
            var dhcpClientId = string.Empty;
            IPbusParameters pBusParameters = dcpDevice.PbusParameters;

            if (dhcpOptions != null)
            {
                // A plain enum cast takes the packet's option number as a DhcpSelectedOption
                // without a range check, so a number with no named member passes through as an
                // unnamed enum value.
                dhcpSelectedOption = (DhcpSelectedOption)dhcpOptions.DhcpOption;
                dhcpClientId = dhcpOptions.ClientId;
            }
            if (pbusOptions != null)
            {
                // A present PROFIBUS block replaces the device's parameters entirely with a new
                // object built from that block.
                pBusParameters = new PbusParameters(pbusOptions);
            }

            // DHCP fields missing from the packet stay Unknown or an empty client id; PROFIBUS
            // parameters it lacks are kept, as is the identification data, which it never carries.
            dcpDevice.UpdateAdditionalParameters(dhcpSelectedOption, dhcpClientId, pBusParameters, dcpDevice.ImDataInfo);
        }

        /// <summary>
        /// Reverses the byte order of the value.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static uint Reverse(this uint value)
        {
            // BitConverter writes and reads in the same machine order, so reversing the array
            // always swaps the byte order: 0xC0A80001 becomes 0x0100A8C0.
            var bytes = BitConverter.GetBytes(value).Reverse().ToArray();
            return BitConverter.ToUInt32(bytes, 0);
        }

        /// <summary>
        /// Converts a IPAddress to uints
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        public static uint ToUint(this IPAddress ipAddress)
        {
            var address = ipAddress.GetAddressBytes();
            var byteConverter = new ByteConverter();
            uint value = 0;
            var shift = 24;
            foreach (var part in address)
            {
                if (value == 0)
                {
                    value = (uint)byteConverter.ConvertTo(part, typeof(uint)) << shift;
                    shift -= 8;
                }
                else
                {
                    // At shift 0 the last octet is added without a shift.
                    if (shift >= 8)
                    {
                        value += (uint)byteConverter.ConvertTo(part, typeof(uint)) << shift;
                    }
                    else
                    {
                        value += (uint)byteConverter.ConvertTo(part, typeof(uint));
                    }
                    shift -= 8;
                }
            }

            return value;
        }

        public static (string, byte) ToTuple(this ProfibusBaudrate baudrate)
        {
            // Any value not listed, including undefined ones, falls to default and gets an empty
            // label and code 0.
            switch (baudrate)
            {
                case ProfibusBaudrate.NinePointSixKbps:
                    // The second element is the member's underlying value cast to a byte.
                    return new (NinePointSixKbps, (byte)baudrate);
                case ProfibusBaudrate.NineteenPointTwoKbps:
                    return new (NineteenPointTwoKbps, (byte)baudrate);
                case ProfibusBaudrate.FortyFivePointFourFiveKbps:
                    return new (FortyFivePointFourFivKbps, (byte)baudrate);
                case ProfibusBaudrate.NinetyThreePointSevenFiveKbps:
                    return new (NinetyThreePointSevenFiveKbps, (byte)baudrate);
                case ProfibusBaudrate.OneEightySevenPointFiveKbps:
                    return new (OneEightySevenPointFiveKbps, (byte)baudrate);
                case ProfibusBaudrate.FiveHundredKbps:
                    return new (FiveHundredKbps, (byte)baudrate);
                case ProfibusBaudrate.OnePointFiveMbps:
                    return new (OnePointFiveMbps, (byte)baudrate);
                case ProfibusBaudrate.ThreeMbps:
                    return new (ThreeMbps, (byte)baudrate);
                case ProfibusBaudrate.SixMbps:
                    return new (SixMbps, (byte)baudrate);
                case ProfibusBaudrate.TwelveMbps:
                    return new (TwelveMbps, (byte)baudrate);
                default:
                    return new (string.Empty, 0);
            }
        }
    }
}
