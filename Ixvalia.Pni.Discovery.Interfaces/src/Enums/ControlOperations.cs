using System;

namespace Ixvalia.Pni.Discovery.Interfaces.Enums
{
  /// <summary>
  /// Enum with bit-value options - each shorcut equals one bit in value of the enum
  /// <remarks>With the goal to be able to send multiple operations to the selected device(s) within same session</remarks>
  /// </summary>
  [Flags]
  public enum ControlOperations
  {
    None = 0,
    SetIp = 1,
    SetDhcpParameters = 2,
    SetName = 4,
    SetImData = 8,

    ResetToProfinetDefault = 16,
    ResetToFactory = 32,
    StartFlashLed = 64,
    StopFlashLed = 128,
    SetProfibusParameters = 256,
    ReadImData = 512,
    GetProfibusParameters = 1024,
    GetDhcpParameters = 2048,
    /// <summary>
    /// This bit is not handled by any of the DCP, IM or RCDP helpers in
    /// ControlOperationsExtensions.
    /// </summary>
    SetLocatingManagerIp = 4096,
    LadFlash = StartFlashLed,
    StopLadFlash = StopFlashLed,
    WriteImData = SetImData,
    FlashLedReset = StopFlashLed,
    IMData = ReadImData,
    GetDhcp = GetDhcpParameters,
    SetDhcp = SetDhcpParameters,
    SetLocatingManager = SetLocatingManagerIp
  }
}
