/*
 * Combinable Pbus timing error bits: TSlotError with TquiError gives 1 + 8 = 9; the later names
 * alias single bits.
 */
using System;

namespace Ixvalia.Pni.Discovery.Interfaces.Enums
{
  [Flags]
  public enum PbusValidations
  {
    None = 0,
    TSlotError = 1,
    MaxTsdrError = 2,
    MinTsdrError = 4,
    TquiError = 8,
    TtrError = 16,
    HiggerTqui = TquiError,
    SlotTimeSlong = TSlotError,
    LowerTsdrm = MinTsdrError,
    HigherTsdrm = MaxTsdrError
  }
}
