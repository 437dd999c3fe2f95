/*
 * Maps a DCP sub-command to its OverallStatus result, choosing the success or failure variant of
 * that status from the set flag.
 */
namespace Ixvalia.Pni.Discovery.Interfaces.Enums
{
  public static class DcpControlSubCommandExtensions
  {
    /// <summary>
    /// From DcpControlSubCommand convert to OverallStatus based on the given condition
    /// </summary>
    /// <param name="subCommand"></param>
    /// <param name="set">if this is false then failure status else success status</param>
    /// <returns></returns>
    public static OverallStatus GetOverallStatus(this DcpControlSubCommand subCommand, bool set)
    {
      switch (subCommand)
      {
        case DcpControlSubCommand.DcpIpParameter:
          return set ? OverallStatus.IpSetSuccess : OverallStatus.IpSetFailure;
        case DcpControlSubCommand.DcpStationNameParameter:
          return set ? OverallStatus.ProfinetNameSetSuccess : OverallStatus.ProfinetNameSetFailure;
        // Both DHCP sub-commands share one status pair, so the OverallStatus alone does not tell
        // which of the two ran.
        case DcpControlSubCommand.DcpIpDhcpParameter:
        case DcpControlSubCommand.DcpDhcpParameter:
          return set ? OverallStatus.DhcpParameterSetSuccess : OverallStatus.DhcpParameterSetFailure;
        case DcpControlSubCommand.DcpResetToProfinetDefault:
          return set ? OverallStatus.ResetToProfinetDefaultSuccess : OverallStatus.ResetToProfinetDefaultFailure;
        case DcpControlSubCommand.DcpResetToFactory:
          return set ? OverallStatus.ResetToFactorySuccess : OverallStatus.ResetToFactoryFailure;
        case DcpControlSubCommand.DcpStartFlashLedCommand:
          return set ? OverallStatus.StartFlashLedSuccess : OverallStatus.StartFlashLedFailure;
        case DcpControlSubCommand.DcpStopFlashLedCommand:
          return set ? OverallStatus.StopFlashLedSuccess : OverallStatus.StopFlashLedFailure;
        case DcpControlSubCommand.DcpProfibusParameters:
          return set ? OverallStatus.ProfibusParametersSuccess : OverallStatus.ProfibusParametersFailure;
        // The read sub-commands use the flag for the outcome of the read itself: DcpDhcpRead with
        // true gives DhcpReadSuccess, with false DhcpReadFailure.
        case DcpControlSubCommand.DcpDhcpRead:
          return set ? OverallStatus.DhcpReadSuccess : OverallStatus.DhcpReadFailure;
        case DcpControlSubCommand.DcpProfibusRead:
          return set ? OverallStatus.PBusReadSuccess : OverallStatus.PBusReadFailure;
        // Any sub-command not listed, including an integer cast outside the enum, yields None
        // whether set is true or false, so None means no mapped status rather than a failure.
        default:
          return OverallStatus.None;
      }
    }
  }
}
