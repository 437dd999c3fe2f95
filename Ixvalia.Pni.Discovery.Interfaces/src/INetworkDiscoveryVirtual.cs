namespace Ixvalia.Pni.Discovery.Interfaces
{
  /// <summary>
  /// This variant works from capture files instead of live interfaces.
  /// </summary>
  public interface INetworkDiscoveryVirtual : INetworkDiscovery
  {
    /// <summary>
    /// Get scan interface that is within provided file
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
  IScanInterface GetScanInterfaceFromFile(string file);

    /// <summary>
    /// During scan start saving all captured packets to sent file 
    /// </summary>
    /// <param name="scanInterface"></param>
    /// <param name="fileToSave"></param>
    void CaptureToFile(IScanInterface scanInterface, string fileToSave);
  }
}
