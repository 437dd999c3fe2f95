using System;
using System.Linq;
using System.Net;

namespace Ixvalia.Pni.NetworkDiscovery.Utils
{
    /// <summary>
    ///     Ip Utility Class
    /// </summary>
    public static class IpAddressUtility
    {
        /// <summary>
        ///     Converts ip Address domain format x.x.x.x where x in [0, 255] to int64.
        /// </summary>
        /// <param name="addr">IP Address to convert</param>
        /// <returns> Converted ip address in uint32 as int64 </returns>
        public static long AdressToInt(string addr)
        {
            return (uint) IPAddress.NetworkToHostOrder(
                (int) IPAddress.Parse(addr).Address);
        }

        /// <summary>
        ///     Converts ip address from int to IpAddress
        /// </summary>
        /// <param name="address">Ip Address to convert</param>
        public static IPAddress LongToAddress(long address)
        {
            // IPAddress.Parse reads a lone decimal number as a 32-bit address, so 3232235521
            // parses back to 192.168.0.1. Values above uint range fail to parse.
            return IPAddress.Parse(address.ToString());
        }

        /// <summary>
        ///     Checks if an an device ip Address it's unspecified
        /// </summary>
        /// <param name="deviceIpAddress">Parameter to check</param>
        public static bool IsDeviceIpAddressUnspecified(IPAddress deviceIpAddress)
        {
            return deviceIpAddress != null && deviceIpAddress.Equals(IPAddress.Any);
        }
    }
}
