/*
 * Wraps a SharpPcap capture device with its adapter's addresses and exposes its lifecycle:
 * opening, filtering, capturing, sending built packets and closing.
 */
using System.Net;
using System.Net.NetworkInformation;
using SharpPcap;

namespace Ixvalia.Pni.Discovery.Interfaces
{
  public interface IScanInterface
  {
    ICaptureDevice CaptureDevice { get; }

    bool IsInitialized { get; }
    PhysicalAddress PhysicalAddress { get; }
    IPAddress IpAddress { get; }
    IPAddress SubnetMask { get; }
    UnicastIPAddressInformationCollection UnicastIpAddressCollection { get; }
    IPAddress GatewayIpAddress { get; }

    string DisplayName { get; }
    bool IsActive { get; }

    void NormalOpen(int timeout = 100);
    void SetFilter(string filter);

    /// <summary>
    /// Unlike NormalOpen this returns a bool for success; both take a timeout defaulting to 100.
    /// </summary>
    bool PromiscuousOpen(int timeout = 100);

    void Close();

    void SendPacket(IPacketBuilder packetBuilder);

    void StartCapture();

    void StopCapture();

  }
}
