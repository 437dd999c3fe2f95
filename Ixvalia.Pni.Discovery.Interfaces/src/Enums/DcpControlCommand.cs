/*
 * Only values 0 to 2 exist and every other member is an alias, so DCPGet equals Identify (0) and
 * Reset equals Set (2).
 */
namespace Ixvalia.Pni.Discovery.Interfaces.Enums
{
  public enum DcpControlCommand
  {
    DcpIdentifyCommand = 0,
    DcpGetCommand = 1,
    DcpSetCommand = 2,
    Identify = DcpIdentifyCommand,
    Get = DcpGetCommand,
    Set = DcpSetCommand,
    DCPGet = Identify,
    DCPSet = Set,
    IdentifyAll = Identify,
    IdentifyRequest = Identify,
    ResetFactorySettings = Set,
    Reset = Set,
    PnDcp_Ctrl_Blink_LED = Set
  }
}
