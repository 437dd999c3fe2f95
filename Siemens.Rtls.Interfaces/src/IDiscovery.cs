using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace Siemens.Rtls.Interfaces
{
    /// <summary>
    /// This interface contains all the functionalities for discover.
    /// </summary>
    public interface IDiscovery
    {
        /// <summary>
        /// Discovers the devices
        /// </summary>
        /// <param name="networkAddresses">The host addresses</param>
        /// <param name="operationsIdentifier">The identifier of the operation</param>
        void DiscoverDevices(IList<UnicastIPAddressInformation> networkAddresses, string operationsIdentifier);
    }
}
