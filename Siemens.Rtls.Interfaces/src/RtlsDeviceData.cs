/*
 * Mutable carrier for device settings, which GetRtlsDevice copies into an IRtlsDevice.
 */
using System.Net;
using System.Net.NetworkInformation;

namespace Siemens.Rtls.Interfaces
{
    public class RtlsDeviceData
    {
        public IPAddress DeviceIpAddress { get; set; }
        /// <summary>
        /// Must be 0 to 32 and counts host bits, since RtlsDevice derives the mask from it.
        /// </summary>
        public int SubnetMaskDepth { get; set; }
        public IPAddress GatewayIpAddress { get; set; }
        public IPAddress LocatingManagerIpAddress { get; set; }
        public PhysicalAddress MacAddress { get; set; }
        public string FirmwareVersion { get; set; }
        /// <summary>
        /// Exposed on the device as IsDhcpEnabled.
        /// </summary>
        public bool EnableDhcp { get; set; }
        public string Mlfb { get; set; }
        public string SerialNumber { get; set; }

        public string DeviceType { get; set; }

        public ushort OwnPort { get; set; }
    }
}
