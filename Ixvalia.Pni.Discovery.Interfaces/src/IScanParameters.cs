/*
 * Pairs the protocol flags chosen for a scan with the ICMP settings used by that scan.
 */
using Ixvalia.Pni.Discovery.Interfaces.Common;
using Ixvalia.Pni.Discovery.Interfaces.Enums;

namespace Ixvalia.Pni.Discovery.Interfaces
{
  public interface IScanParameters
  {
    IxvaliaProtocolType ScanProfileEnum { get; }

    IcmpScanParameters IcmpScanData { get; }
  }
}
