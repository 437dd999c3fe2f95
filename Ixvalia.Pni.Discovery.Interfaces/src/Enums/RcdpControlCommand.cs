/*
 * Only values 0 to 2 exist: Identify and Identification are 0, Get is 1, Set and Setting are 2.
 */
namespace Ixvalia.Pni.Discovery.Interfaces.Enums
{
  public enum RcdpControlCommand
  {
    RcdpDiscoveryCommand = 0,
    RcdpGetCommand = 1,
    RcdpSetCommand = 2,
    Identify = RcdpDiscoveryCommand,
    Identification = Identify,
    Get = RcdpGetCommand,
    Set = RcdpSetCommand,
    Setting = Set
  }
}
