/*
 * Byte-sized option; None is 0x05, so a default-initialized value reads as ClientId (0x00).
 */
namespace Ixvalia.Pni.Discovery.Interfaces.Enums
{
  public enum DhcpSelectedOption : byte
  {
    ClientId = 0x00,
    Mac = 0x01,
    StationName = 0x02,
    None = 0x05,
  }
}
