/*
 * A background request handler that can be paused and resumed, and told a device's new IP address
 * by its MAC.
 */
using System.Net;
using System.Net.NetworkInformation;


namespace Ixvalia.Pni.Core.Interfaces
{
    public interface IPniBackgroundRequestHandler : IPniRequestHandler
    {
        bool IsPaused { get; }

        void Pause();

        void Resume();

        void UpdateIpAddress(PhysicalAddress macAddress, IPAddress ipAddress);
    }
}
