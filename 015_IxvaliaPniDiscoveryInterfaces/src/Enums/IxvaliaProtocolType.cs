using System;

namespace Ixvalia.Pni.Discovery.Interfaces.Enums
{
  /// <summary>
  /// Enum with bit-value options - each shorcut equals one bit in value of the enum
  /// </summary>
  [Flags]
  public enum IxvaliaProtocolType
  {
    None =          0x00,
    Rcdp =          0x01,
    Dcp =           0x02,
    Icmp =          0x04,
    Rox2WinIcmp =   0x08,
    ROSIcmp =       0x10,
    ScalanceIcmp =  0x20,
    Rtls =          0x40,
    /// <summary>
    /// All is 0x7F, the seven defined bits combined; any new bit must also be added here.
    /// </summary>
    All =           0x7F
  }
}
