/*
 * Read-only view of a device's network settings and identity, as produced by GetRtlsDevice; there
 * SubnetMask is derived from SubnetMaskDepth rather than stored separately.
 */
using System.Net;
using System.Net.NetworkInformation;

namespace Siemens.Rtls.Interfaces
{
    public interface IRtlsDevice
    {
        IPAddress DeviceIpAddress { get; }
        int SubnetMaskDepth { get; }

        IPAddress SubnetMask { get; }
        IPAddress GatewayIpAddress { get; }
        IPAddress LocatingManagerIpAddress { get; }
        PhysicalAddress MacAddress { get; }
        string FirmwareVersion { get; }
        bool IsDhcpEnabled { get; }
        string Mlfb { get; }
        string SerialNumber { get; }

        string DeviceType { get; }

        ushort OwnPort { get; }
    }
}
