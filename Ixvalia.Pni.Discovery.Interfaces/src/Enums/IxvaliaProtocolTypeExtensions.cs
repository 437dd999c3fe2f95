namespace Ixvalia.Pni.Discovery.Interfaces.Enums
{
  public static class IxvaliaProtocolTypeExtensions
  {
    /// <summary>
    /// Check if given flag is contained by the given IxvaliaProtocolType enum is set faster from property HasFlag with explicit flag check
    /// </summary>
    /// <param name="value"></param>
    /// <param name="flag"></param>
    /// <returns></returns>
    public static bool HasFlagFast(this IxvaliaProtocolType value, IxvaliaProtocolType flag)
    {
      // This has the same any-bit semantics as the ControlOperations version; a flag of All
      // matches any non-None value.
      return (value & flag) != 0;
    }
  }
}
