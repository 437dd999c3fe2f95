using System;
using Ixvalia.Pni.Discovery.Interfaces.Enums;

namespace Ixvalia.Pni.Discovery.Interfaces
{
  public interface IScanResultDelegate
  {
    /// <summary>
    /// Overall success of operations
    /// Device found
    /// Device not found-address not reachable 
    /// Not supported operations
    /// Inconsistent
    /// </summary>
    Action<OverallStatus, IDiscoveryDevice, string, string> ScanResult { get; }

    /// <summary>
    /// This reports a progress stage together with two strings.
    /// </summary>
    Action<ScanStatus, string, string> ScanStatus { get; }
    }
}
