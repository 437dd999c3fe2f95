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
    All =           0x7F,
    DCP = Dcp,
    RCDP = Rcdp,
    Profinet = Dcp,
    Layer2 = Dcp,
    Layer3 = Rcdp,
    PnIo = Icmp,
    S7Cpu = Rox2WinIcmp,
    PnRt = ROSIcmp,
    S7Proprietary = ScalanceIcmp,
    Unknown = None,
    RosCli = 0x80,
    LLrpIxvalia = 0x100,
    RpcIxvalia = 0x200,
    WsIxvalia = 0x400,
    WssIxvalia = 0x800,
    OpcUa = 0x1000,
    LLDP = 0x2000,
    IXVALIA_L2 = 0x4000,
    PNIO_DCP = 0x8000
  }
}
