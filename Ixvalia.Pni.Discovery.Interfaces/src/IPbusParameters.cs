using Ixvalia.Pni.Discovery.Interfaces.Enums;

namespace Ixvalia.Pni.Discovery.Interfaces
{
  /// <summary>
  /// The Profibus bus parameters read from a DCP device, together with their validation flags.
  /// </summary>
  public interface IPbusParameters
  {
    /// <summary>
    /// Check if all parameters have been initialized
    /// </summary>
    bool IsInitialized { get;}

    /// <summary>
    /// PBus profile
    /// </summary>
    (string busProfileName, byte busProfileValue) BusProfile { get;}

    /// <summary>
    /// NrOfMasters
    /// </summary>
    byte NumberMasterCl2Allowed { get;}
    /// <summary>
    /// Pbus address
    /// </summary>
    byte Address { get;}

    /// <summary>
    /// PBus speed
    /// </summary>
    (string transmissionRateName, byte transmissionRateValue) TransmissionRate { get;}
    /// <summary>
    /// PBus Tslot
    /// </summary>
    ushort Tsl { get;}
    /// <summary>
    /// PBus TsdrMin
    /// </summary>
    ushort TsdrMin { get;}
    /// <summary>
    /// PBus TsdrMax
    /// </summary>
    ushort TsdrMax { get;}
    /// <summary>
    /// PBus Tqqui
    /// </summary>
    byte Tqui { get;}
    /// <summary>
    /// PBus Tset
    /// </summary>
    byte Tset { get;}
    /// <summary>
    /// PBus Ttr
    /// </summary>
    uint Ttr { get;}
    /// <summary>
    /// PBus GapFactor
    /// </summary>
    byte GapFactor { get;}
    /// <summary>
    /// PBus HAR
    /// </summary>
    byte HighestAddress { get;}
    /// <summary>
    /// PBus Retry limit
    /// </summary>
    byte RetryLimit { get;}
    /// <summary>
    /// PBus validations
    /// </summary>
    PbusValidations ValidationResults { get;}
  }
}
