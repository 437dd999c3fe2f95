using System.Net;
using System.Net.NetworkInformation;
using Ixvalia.Pni.Discovery.Interfaces.Enums;

namespace Ixvalia.Pni.Discovery.Interfaces
{
  /// <summary>
  /// IpAddress is the only settable member, so callers can change the address after a set
  /// operation.
  /// </summary>
  public interface IDiscoveryDevice
  {
    /// <summary>
    /// Ixvalia Discovery protocol
    /// </summary>
    IxvaliaProtocolType IxvaliaProtocol {get;}

    /// <summary>
    /// Mac address of the discovered device.
    /// </summary>
    PhysicalAddress MacAddress { get;}

    /// <summary>
    /// IP address of the discovered device.
    /// </summary>
    IPAddress IpAddress { get; set; }

    /// <summary>
    /// Subnet mask of the discovered device.
    /// </summary>
    IPAddress SubnetMask { get;}

    /// <summary>
    /// Gateway of the discovered device.
    /// </summary>
    IPAddress Gateway { get;}
  }
}
