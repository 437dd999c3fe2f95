using System.Net;

namespace Ixvalia.Pni.Discovery.Interfaces
{
  /// <summary>
  /// An RTLS device adds the locating manager address and its own port to the shared discovery
  /// fields.
  /// </summary>
  public interface IRtlsDevice : IDiscoveryDevice
  {
    /// <summary>
    /// Device manufacturer. 
    /// </summary>
    string Manufacturer { get; }

    /// <summary>
    /// IP address of the Local manager
    /// </summary>
    IPAddress LocatingManagerIpAddress { get; }
    /// <summary>
    /// FIrmware version of the device
    /// </summary>
    string FirmwareVersion { get; }

    /// <summary>
    /// Check if dhcp is enables
    /// </summary>
    bool IsDhcpEnabled { get; }
    /// <summary>
    /// Port
    /// </summary>
    ushort OwnPort { get; }
  }
}
