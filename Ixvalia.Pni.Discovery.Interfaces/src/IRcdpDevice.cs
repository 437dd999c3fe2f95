using System.Net;

namespace Ixvalia.Pni.Discovery.Interfaces
{
  /// <summary>
  /// An RCDP device exposes system data and software versions; most members are read-only strings
  /// filled by InitializeDeviceDetails.
  /// </summary>
  public interface IRcdpDevice : IDiscoveryDevice
  {
    /// <summary>
    /// SSA version of the boot software of the device that has been activated using Pending parameter  
    /// </summary>
    string DevicePendingBootSwVersion { get; }

    /// <summary>
    /// Name of device
    /// </summary>
    string SystemName { get; }

    /// <summary>
    /// Location of device
    /// </summary>
    string SystemLocation { get; }

    /// <summary>
    /// SSA version of the main software of the device that has been activated using Pending parameter  
    /// </summary>
    string DevicePendingMainSwVersion { get; }

    /// <summary>
    /// Contact person associated with device
    /// </summary>
    string SystemContact { get; }

    /// <summary>
    /// Description of device
    /// </summary>
    string SystemDescription { get; }

    /// <summary>
    /// SSA version of the active boot software of the device 
    /// </summary>
    string DeviceBootSwVersion { get; }

    /// <summary>
    /// Unique identification number of device 
    /// </summary>
    int DeviceCommIdentify { get; }

    /// <summary>
    /// SSA version of the active Main software of the device 
    /// </summary>
    string DeviceMainSwVersion { get; }

    /// <summary>
    /// Serial number of device
    /// </summary>
    string DeviceSerialNumber { get; }

    /// <summary>
    /// Configuration version of device 
    /// </summary>
    int DeviceCfgRevision { get; }

    /// <summary>
    /// The sequence number can be changed after initialization through UpdateSeqNumber, unlike the
    /// other details.
    /// </summary>
    ushort SequenceNumber { get;}

    /// <summary>
    /// Initialize RCDP device
    /// <remarks>In case responses to discover one, unsuccessful detail of operations</remarks>
    /// </summary>
    /// <param name="devicePendingBootSwVersion"></param>
    /// <param name="systemName"></param>
    /// <param name="systemLocation"></param>
    /// <param name="devicePendingMainSwVersion"></param>
    /// <param name="systemContact"></param>
    /// <param name="systemDescription"></param>
    /// <param name="deviceBootSwVersion"></param>
    /// <param name="deviceCommIdentify"></param>
    /// <param name="deviceMainSwVersion"></param>
    /// <param name="deviceSerialNumber"></param>
    /// <param name="deviceCfgRevision"></param>
    /// <param name="ipAddress"></param>
    /// <param name="subnetMask"></param>
    /// <param name="gateway"></param>
    /// <param name="sequenceNumber"></param>
    void InitializeDeviceDetails(string devicePendingBootSwVersion, string systemName, string systemLocation, string devicePendingMainSwVersion, string systemContact, string systemDescription, string deviceBootSwVersion, int deviceCommIdentify, string deviceMainSwVersion, string deviceSerialNumber, int deviceCfgRevision, IPAddress ipAddress, IPAddress subnetMask, IPAddress gateway, ushort sequenceNumber);

    void UpdateSeqNumber(ushort sequenceNumber);
  }
}
