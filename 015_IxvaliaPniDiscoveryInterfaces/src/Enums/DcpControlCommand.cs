namespace Ixvalia.Pni.Discovery.Interfaces.Enums
{
  /// <summary>
  /// These values are used as DCP command identifiers, so keep them unchanged.
  /// </summary>
  public enum DcpControlCommand
  {
    DcpIdentifyCommand = 0,
    DcpGetCommand = 1,
    DcpSetCommand = 2,
  }
}
