namespace Ixvalia.Pni.Discovery.Interfaces.Enums
{
  public static class RcdpControlSubCommandExtensions
  {
    /// <summary>
    /// From RcdpControlSubCommand convert to OverallStatus based on the given condition
    /// </summary>
    /// <param name="subCommand"></param>
    /// <param name="set">if this is false then failure status else success status</param>
    /// <returns></returns>
    public static OverallStatus GetOverallStatus(this RcdpControlSubCommand subCommand, bool set)
    {
      // SystemLocation and SystemContact fall through to None, so the IM data entries added by
      // GetRcdpSetSubCommands give no per-item status.
      switch (subCommand)
      {
        case RcdpControlSubCommand.FlashLedStart:
          return set ? OverallStatus.StartFlashLedSuccess : OverallStatus.StartFlashLedFailure;
        case RcdpControlSubCommand.FlashLedStop:
          return set ? OverallStatus.StopFlashLedSuccess : OverallStatus.StopFlashLedFailure;
        case RcdpControlSubCommand.IpAddress:
          return set ? OverallStatus.IpSetSuccess : OverallStatus.IpSetFailure;
        case RcdpControlSubCommand.SystemName:
          return set ? OverallStatus.ProfinetNameSetSuccess : OverallStatus.ProfinetNameSetFailure;
        default:
          return OverallStatus.None;
      }
    }
  }
}
