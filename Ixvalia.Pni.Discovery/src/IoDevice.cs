/*
 * A plain, mutable record of a discovered device's protocol, addresses, DHCP choice and
 * descriptive strings, implementing IDiscoveryDevice. The parameterless constructor gives every
 * address a neutral value (PhysicalAddress.None, IPAddress.Any) and every string an empty value.
 * The full constructor copies its arguments as given.
 */
using System.Net;
using System.Net.NetworkInformation;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO.Common;
using DhcpSelectedOption = Ixvalia.Pni.Core.Interfaces.DhcpSelectedOption;

namespace Ixvalia.Pni.Discovery
{
    public class IoDevice : IDiscoveryDevice
    {
        
        /// <summary>
        /// DhcpSelectedOption is not set here, so it holds the enum's default (zero) value rather
        /// than an explicit choice.
        /// </summary>
        public IoDevice()
        {
            IxvaliaProtocol = IxvaliaProtocolType.Unknown;
            MacAddress = PhysicalAddress.None;
            IpAddress = IPAddress.Any;
            SubnetMask = IPAddress.Any;
            Gateway = IPAddress.Any;
            DeviceType = string.Empty;
            SerialNumber = string.Empty;
            ArticleNumber = string.Empty;
            SoftwareVersion = string.Empty;
            ClientId = string.Empty;
            DeviceFamily = string.Empty;
        }
        /// <summary>
        /// Arguments are stored without null checks and without the DHCP normalisation that
        /// DcpDevice applies. dhcpSelectedOption defaults to None when omitted.
        /// </summary>
        public IoDevice(
            IxvaliaProtocolType ixvaliaProtocol, 
            PhysicalAddress macAddress, 
            IPAddress ipAddress, 
            IPAddress subnetMask,
            IPAddress gateway,
            string deviceType,
            string serialNumber,
            string softwareVersion,
            string articleNumber,
            string clientId,
            string deviceFamily,
            DhcpSelectedOption dhcpSelectedOption = DhcpSelectedOption.None)
        {
            IxvaliaProtocol = ixvaliaProtocol;
            MacAddress = macAddress;
            IpAddress = ipAddress;
            SubnetMask = subnetMask;
            Gateway = gateway;
            DeviceType = deviceType;
            SerialNumber = serialNumber;
            SoftwareVersion = softwareVersion;
            ClientId = clientId;
            this.DhcpSelectedOption = dhcpSelectedOption;
            ArticleNumber = articleNumber;
            DeviceFamily = deviceFamily;
        }

        /// <summary>
        /// Every property has a public setter, so any holder of the object can change it after
        /// construction.
        /// </summary>
        public IxvaliaProtocolType IxvaliaProtocol { get; set; }
        public PhysicalAddress MacAddress { get; set; }
        public IPAddress IpAddress { get; set; }
        public IPAddress SubnetMask { get; set; }
        public DhcpSelectedOption DhcpSelectedOption { get; set; }

        public string ClientId { get; set; }
        public IPAddress Gateway { get; set; }
        public string DeviceType { get; set; }
        public string SerialNumber { get; set; }
        public string SoftwareVersion { get; set; }
        public string ArticleNumber { get; set; }
        public string DeviceFamily { get; set; }
    }
}
