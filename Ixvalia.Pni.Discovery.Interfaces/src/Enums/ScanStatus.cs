/*
 * Progress and per-device states reported during a scan, numbered 0 to 21.
 */
namespace Ixvalia.Pni.Discovery.Interfaces.Enums
{
  public enum ScanStatus
  {
    DeviceReachable = 0,
    CouldNotGetDeviceData = 1,
    DeviceDataReceived = 2,
    DeviceNotReachable = 3,
    DeviceAlreadyScanned = 4,
    DcpRcdpScanStarted = 5,
    DcpRcdpCompleted = 6,
    IcmpStarted = 7,
    GettingReachableDeviceData = 8,
    Completed = 9,
    RtlsScanStarted = 10,
    RtlsScanCompleted = 11,
    GetSystemDataStarted = 12,
    GetSystemDataCompleted = 13,
    End = 14,
    StartedGettingSystemData = 15,
    FinishedGettingSystemData = 16,
    /// <summary>
    /// Members from here on have no initializer, so they continue from 16: DcpScanStarted is 17 and
    /// ScanCompleted is 21.
    /// </summary>
    DcpScanStarted,
    DcpScanEnded,
    IcmpScanStarted,
    L3Start,
    ScanCompleted
  }
}
