/*
 * RCDP sub-command codes from 0 to 10, with aliases such as Scan for DiscoverAll (0).
 */
namespace Ixvalia.Pni.Discovery.Interfaces.Enums
{
  public enum RcdpControlSubCommand
  {
    DiscoverAll = 0,
    DiscoverOneSnmpGetDetails = 1,
    ReDiscovery = 2,
    IpAddress = 3,
    SystemName = 4,
    SystemLocation = 5,
    SystemContact = 6,
    FlashLedStart = 7,
    FlashLedStop = 8,
    Scan = DiscoverAll,
    Snmp = DiscoverOneSnmpGetDetails,
    Identify = ReDiscovery,
    Identification = Identify,
    IpAddressSet = IpAddress,
    IPParameter = IpAddress,
    NameOfStation = SystemName,
    FlashLedSet = FlashLedStart,
    FlashLedReset = FlashLedStop,
    Help = 9,
    /// <summary>
    /// Identify6 has no initializer, so it takes Help + 1 = 10 and is the only value above Help.
    /// </summary>
    Identify6
  }
}
