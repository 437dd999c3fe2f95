namespace Ixvalia.Pni.Discovery.Interfaces.Enums
{
  /// <summary>
  /// The numbering starts at 1, so default(DcpControlSubCommand) is not a named value.
  /// </summary>
  public enum DcpControlSubCommand
  {
    DcpIdentifyAllRequestCommand = 1,
    DcpIdentifyOneRequestCommand = 2,
    DcpIpParameter = 3,
    DcpIpDhcpParameter = 4,
    DcpMacParameter = 5,
    DcpDhcpParameter = 6,
    DcpStationNameParameter = 7,
    DcpDeviceInstanceParameter = 8,
    DcpManufacturerSpecificParameter = 9,
    DcpDeviceIdParameter = 10,
    DcpDeviceRoleParameter = 11,
    DcpAliasNameOptionsParameter = 12,
    DcpDeviceOptionsParameter = 13,
    DcpStartFlashLedCommand = 14,
    DcpStopFlashLedCommand = 15,
    DcpResetToProfinetDefault = 16,
    DcpResetToFactory = 17,
    DcpProfibusParameters = 18,
    /// <summary>
    /// The IM read and write members are not matched in GetOverallStatus and map to None.
    /// </summary>
    ReadImData = 19,
    WriteImData = 20,
    DcpDhcpRead = 21,
    DcpProfibusRead = 22,
  }
}
