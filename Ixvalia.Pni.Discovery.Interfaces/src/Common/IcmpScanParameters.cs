/*
 * Immutable ICMP scan settings: timeout, trial count and IP ranges string, each fixed by the
 * constructor.
 */
namespace Ixvalia.Pni.Discovery.Interfaces.Common
{
  public class IcmpScanParameters
  {
    public IcmpScanParameters(int timeOut, int trials, string ipRanges)
    {
      TimeOut = timeOut;
      Trials = trials;
      IpRanges = ipRanges;
    }

    public int TimeOut { get; }

    public int Trials { get; }

    public string IpRanges { get; }

  }
}
