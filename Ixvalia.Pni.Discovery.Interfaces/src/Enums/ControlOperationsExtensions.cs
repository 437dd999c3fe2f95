using System.Collections.Generic;

namespace Ixvalia.Pni.Discovery.Interfaces.Enums
{
  public static class ControlOperationsExtensions
  {
    /// <summary>
    /// Check if given flag is contained by the given ControlOperations enum is set faster from property HasFlag with explicit flag check
    /// </summary>
    /// <param name="value"></param>
    /// <param name="flag"></param>
    /// <returns></returns>
    public static bool HasFlagFast(this ControlOperations value, ControlOperations flag)
    {
      // Any overlapping bit counts, so with a multi-bit flag this is "any of", not "all of"; with
      // None as the flag it always returns false.
      return (value & flag) != 0;
    }

    /// <summary>
    /// Check if given ControlOperation value has values designated to be performed through DCP protocol
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool HasDcpOperations(this ControlOperations value)
    {
      // DCP covers every set or reset operation and both parameter reads, but not SetImData,
      // ReadImData or SetLocatingManagerIp.
      if (value.HasFlagFast(ControlOperations.ResetToProfinetDefault) || 
          value.HasFlagFast(ControlOperations.ResetToFactory) || 
          value.HasFlagFast(ControlOperations.SetDhcpParameters) || 
          value.HasFlagFast(ControlOperations.SetIp) || 
          value.HasFlagFast(ControlOperations.SetName) ||
          value.HasFlagFast(ControlOperations.SetProfibusParameters) ||
          value.HasFlagFast(ControlOperations.StartFlashLed) ||
          value.HasFlagFast(ControlOperations.StopFlashLed) ||
          value.HasFlagFast(ControlOperations.GetDhcpParameters) ||
          value.HasFlagFast(ControlOperations.GetProfibusParameters))
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Check if given ControlOperation value has values designated to be performed through IM Data operations 
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool HasImOperations(this ControlOperations value)
    {
      // IM operations go through their own path, so a value can be true here and in
      // HasDcpOperations at once, as with SetName | ReadImData.
      if (value.HasFlagFast(ControlOperations.ReadImData) || 
          value.HasFlagFast(ControlOperations.SetImData))
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Check if given ControlOperation value is Write Im value
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool IsImData(this ControlOperations value)
    {
      // This is an exact comparison, not a flag test, so SetImData combined with any other bit
      // returns false.
      if (value == ControlOperations.SetImData)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Check if given operation value is valid
    /// </summary>
    /// <param name="value">operation value to check</param>
    /// <returns></returns>
    public static bool IsValidOperations(this ControlOperations value)
    {
      // Every combination, None included, is accepted here, so callers cannot use this to reject a
      // value.
      return true;
    }

    /// <summary>
    /// Check if given operation value contains Get command
    /// </summary>
    /// <param name="value">operation value to check</param>
    /// <returns></returns>
    public static bool ContainsGetCommand(this ControlOperations value)
    {
      // Only the two parameter reads count as Get commands; ReadImData is not included.
      return value.HasFlagFast(ControlOperations.GetProfibusParameters) ||
             value.HasFlag(ControlOperations.GetDhcpParameters);
    }

    /// <summary>
    /// Check if given operation value contains Set command
    /// </summary>
    /// <param name="value">operation value to check</param>
    /// <returns></returns>
    public static bool ContainsSetCommand(this ControlOperations value)
    {
      // This is the same set-side list as in HasDcpOperations, without the two reads; keep the two
      // lists in step when adding an operation.
      return value.HasFlagFast(ControlOperations.ResetToProfinetDefault) ||
             value.HasFlagFast(ControlOperations.ResetToFactory) ||
             value.HasFlagFast(ControlOperations.SetDhcpParameters) ||
             value.HasFlagFast(ControlOperations.SetIp) ||
             value.HasFlagFast(ControlOperations.SetName) ||
             value.HasFlagFast(ControlOperations.SetProfibusParameters) ||
             value.HasFlagFast(ControlOperations.StartFlashLed) ||
             value.HasFlagFast(ControlOperations.StopFlashLed);
    }

    /// <summary>
    /// Get sub commands of set command contained in provide operation value 
    /// </summary>
    /// <param name="value">operation value to check</param>
    /// <returns></returns>
    public static List<DcpControlSubCommand> GetDcpSetSubCommands(this ControlOperations value)
    {
      // Entries are added in a fixed order (DHCP, Profibus, IP, name, resets, LED), not in
      // flag-bit order, so callers see that order. None gives an empty list.
      var subCommands = new List<DcpControlSubCommand>();
      if (value.HasFlagFast(ControlOperations.SetDhcpParameters))
      {
        subCommands.Add(DcpControlSubCommand.DcpDhcpParameter);
      }

      if (value.HasFlagFast(ControlOperations.SetProfibusParameters))
      {
        subCommands.Add(DcpControlSubCommand.DcpProfibusParameters);
      }

      if (value.HasFlagFast(ControlOperations.SetIp))
      {
        subCommands.Add(DcpControlSubCommand.DcpIpParameter);
      }

      if (value.HasFlagFast(ControlOperations.SetName))
      {
        subCommands.Add(DcpControlSubCommand.DcpStationNameParameter);
      }

      if (value.HasFlagFast(ControlOperations.ResetToProfinetDefault))
      {
        subCommands.Add(DcpControlSubCommand.DcpResetToProfinetDefault);
      }

      if (value.HasFlagFast(ControlOperations.ResetToFactory))
      {
        subCommands.Add(DcpControlSubCommand.DcpResetToFactory);
      }

      if (value.HasFlagFast(ControlOperations.StartFlashLed))
      {
        subCommands.Add(DcpControlSubCommand.DcpStartFlashLedCommand);
      }

      if (value.HasFlagFast(ControlOperations.StopFlashLed))
      {
        subCommands.Add(DcpControlSubCommand.DcpStopFlashLedCommand);
      }

      return subCommands;
    }

    /// <summary>
    /// Get sub commands of get command contained in provide operation value 
    /// </summary>
    /// <param name="value">operation value to check</param>
    /// <returns></returns>
    public static List<DcpControlSubCommand> GetDcpGetSubCommands(this ControlOperations value)
    {
      var subCommands = new List<DcpControlSubCommand>();
      // The Profibus read is added before the DHCP read, whatever the bit order.
      if (value.HasFlagFast(ControlOperations.GetProfibusParameters))
      {
        subCommands.Add(DcpControlSubCommand.DcpProfibusRead);
      }

      if (value.HasFlagFast(ControlOperations.GetDhcpParameters))
      {
        subCommands.Add(DcpControlSubCommand.DcpDhcpRead);
      }

      return subCommands;
    }

    /// <summary>
    /// Convert Ixvalia ControlOperation to Ixvalia RcdpSetSubCommand list
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static List<RcdpControlSubCommand> GetRcdpSetSubCommands(this ControlOperations value)
    {
      // Only IP, name, IM data and LED map to RCDP; the DHCP, Profibus, reset and locating-manager
      // bits are dropped without notice.
      var subCommands = new List<RcdpControlSubCommand>();
      if (value.HasFlagFast(ControlOperations.SetIp))
      {
        subCommands.Add(RcdpControlSubCommand.IpAddress);
      }

      if (value.HasFlagFast(ControlOperations.SetName))
      {
        subCommands.Add(RcdpControlSubCommand.SystemName);
      }

      // One SetImData bit expands into two RCDP sub commands, so the list can be longer than the
      // number of set bits.
      if (value.HasFlag(ControlOperations.SetImData))
      {
        subCommands.Add(RcdpControlSubCommand.SystemContact);
        subCommands.Add(RcdpControlSubCommand.SystemLocation);
      }

      if (value.HasFlagFast(ControlOperations.StartFlashLed))
      {
        subCommands.Add(RcdpControlSubCommand.FlashLedStart);
      }

      if (value.HasFlagFast(ControlOperations.StopFlashLed))
      {
        subCommands.Add(RcdpControlSubCommand.FlashLedStop);
      }

      return subCommands;
    }
  }
}
