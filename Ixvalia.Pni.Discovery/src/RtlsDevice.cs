/*
 * Holds one device found through an RTLS-style protocol, with the protocol type passed in so this
 * class can serve more than one variant. Every value is fixed at construction except IpAddress and
 * IsDhcpEnabled, which have public setters. Note that the deviceType argument is stored in
 * Manufacturer and the port argument in OwnPort.
 */
using System.Net;
using System.Net.NetworkInformation;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;

namespace Ixvalia.Pni.Discovery
{
    public class RtlsDevice : IRtlsDevice
    {
        public RtlsDevice(IxvaliaProtocolType ixvaliaProtocol, PhysicalAddress macAddress,
                          IPAddress ipAddress,
                         IPAddress subnetMask,
                          IPAddress gateway,
                          IPAddress loactingManagerIpAddress,
                          string firmwareVersion,
                          string serialNo,
                          string mlfb,
                          string deviceType,
                          ushort port
                          )
        {
            IxvaliaProtocol = ixvaliaProtocol;
            MacAddress = macAddress;
            IpAddress = ipAddress;
            SubnetMask = subnetMask;
            Gateway = gateway;
            // The deviceType argument fills Manufacturer; there is no separate device type
            // property.
            Manufacturer = deviceType;
            LocatingManagerIpAddress = loactingManagerIpAddress;
            FirmwareVersion = firmwareVersion;
            Mlfb = mlfb;
            SerialNumber = serialNo;
            OwnPort = port;
        }

        public IxvaliaProtocolType IxvaliaProtocol { get; }
        public PhysicalAddress MacAddress { get; }

        public IPAddress IpAddress { get; set; }

        public IPAddress SubnetMask { get; }

        public IPAddress Gateway { get; }

        public string Manufacturer { get; }

        public IPAddress LocatingManagerIpAddress { get; }

        public string FirmwareVersion { get; }

        /// <summary>
        /// The constructor never sets this, so it reads false until a caller assigns it.
        /// </summary>
        public bool IsDhcpEnabled { get; set; }

        public string SerialNumber { get; }

        public ushort OwnPort { get; }

        public string Mlfb { get; }
    }
}
