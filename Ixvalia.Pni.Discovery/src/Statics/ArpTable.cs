/*
 * A process-wide static list of network devices that is looked up by IP address. AddEntry drops a
 * device whose MAC address is already listed, but several entries may share one IP address, so a
 * lookup returns a list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Ixvalia.Pni.Discovery.Impl;

namespace Ixvalia.Pni.Discovery.Statics
{
    public static class ArpTable
    {
        #region ~ Fields ~

        private static readonly IList<NetworkDevice> _ArpTable = new List<NetworkDevice>();

        #endregion

        #region ~ Methods ~

        public static IList<NetworkDevice> GetPhysicalAddress(IPAddress ipAddress)
        {
            return _ArpTable.Where(x => x.IpAddress.Equals(ipAddress)).ToList();
        }

        public static void AddEntry(NetworkDevice networkDevice)
        {
            if (!_ArpTable.Any(x => x.MacAddress.Equals(networkDevice.MacAddress)))
            {
                _ArpTable.Add(networkDevice);
            }
        }

        #endregion
    }
}
