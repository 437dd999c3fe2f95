/*
 * Read-only view of a host network adapter's address, subnet, router and MAC.
 */
using System.Net;
using System.Net.NetworkInformation;


namespace Ixvalia.Pni.Core.Interfaces
{
    public interface INetworkInterface
    {
        IPAddress IpAddress { get; }
        IPAddress Subnet { get; }
        IPAddress Router { get; }
        PhysicalAddress MacAddress { get; }
    }
}
