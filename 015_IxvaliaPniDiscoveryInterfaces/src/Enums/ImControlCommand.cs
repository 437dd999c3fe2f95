namespace Ixvalia.Pni.Discovery.Interfaces.Enums
{
  /// <summary>
  /// The values run in order, from 0 to 11.
  /// </summary>
  public enum ImControlCommand
  {
    Epm1 = 0,
    Epm2 = 1,
    Connect = 2,
    Im1Write = 3,
    Im2Write = 4,
    Im3Write = 5,
    Im0FilterDataRead = 6,
    Im0Read = 7,
    Im1Read = 8,
    Im2Read = 9,
    Im3Read = 10,
    Release = 11
  }
}
