/*
 * Tracks request handlers per session identifier. Callers can pause, resume or cancel background
 * operations, and push a device's new IP address, keyed by MAC, into pending ones.
 */
using System.Net;
using System.Net.NetworkInformation;


namespace Ixvalia.Pni.Core.Interfaces
{
    public interface IRequestHandlersManager
    {
        void AddBackGroundHandler(string sessionIdentifier, IPniRequestHandler requestHandler);

        void RemoveHandler(string sessionIdentifier);

        void PauseBackgroundOperations();

        void UpdateIpAddressInPendingBackgroundOperations(PhysicalAddress macAddress, IPAddress ipAddress);

        void ResumePendingBackgroundOperations();

        void CancelBackgroundOperations();
    }
}
