/*
 * A scan profile exposes only its scan parameters.
 */
namespace Ixvalia.Pni.Discovery.Interfaces
{
  public interface IScanProfile
  {
    IScanParameters ScanParameters { get; }
  }
}
