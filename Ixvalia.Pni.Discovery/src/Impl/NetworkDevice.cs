using System.Net;
using System.Net.NetworkInformation;

namespace Ixvalia.Pni.Discovery.Impl
{
    /// <summary>
    /// Class that contains information about a network device.
    /// </summary>
    public class NetworkDevice
    {
        /// <summary>
        /// Both addresses are stored as given, with no null check.
        /// </summary>
        public NetworkDevice(IPAddress ipAddress, PhysicalAddress macAddress)
        {
            IpAddress = ipAddress;
            MacAddress = macAddress;
        }
        public IPAddress IpAddress { get; }
        public PhysicalAddress MacAddress { get; }
    }
}
