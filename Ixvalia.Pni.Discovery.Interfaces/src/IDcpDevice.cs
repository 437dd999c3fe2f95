using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.Discovery.Interfaces
{
  /// <summary>
  /// A DCP device carries Profibus and IM data on top of the shared discovery fields.
  /// </summary>
  public interface IDcpDevice : IDiscoveryDevice
  {
    /// <summary>
    /// Device manufacturer. 
    /// </summary>
    string Manufacturer { get; }
    /// <summary>
    /// Proifnet device name
    /// </summary>
    string NameOfStation { get;}
    /// <summary>
    /// Dcp device ID
    /// </summary>
    ushort DeviceId { get;}
    /// <summary>
    /// Dcp device vendor ID
    /// </summary>
    ushort VendorId { get;}
    /// <summary>
    /// Dhcp selcted option
    /// </summary>
    DhcpSelectedOption DhcpSelectedOption { get;}
    /// <summary>
    /// Readin-only value - Client ID
    /// </summary>
    string ClientId { get;}
    /// <summary>
    /// Checks if all parameters have been given
    /// </summary>
    bool IsCompletelyInitialized { get;}

    IPbusParameters PbusParameters { get;}

    IImDataInfo ImDataInfo { get;}

    /// <summary>
    /// Call once device instance is created - updates the values for the Dhcp options and Proifbus parameters
    /// <remarks>In case dcp device parameters are contained in packet</remarks>
    /// </summary>
    /// <param name="dhcpOption"></param>
    /// <param name="clientId"></param>
    /// <param name="pbusParameters"></param>
    /// <param name="imDataInfo"></param>
    void UpdateAdditionalParameters(DhcpSelectedOption dhcpOption, string clientId, IPbusParameters pbusParameters = null, IImDataInfo imDataInfo = null);

    void UpdateImDataInfo(IImDataInfo imDataInfo);
  }
}
