using System;
using System.Net;

namespace Siemens.Rtls.Discovery
{
    /// <summary>
    /// Utility class for performing network calculations.
    /// </summary>
    internal static class NetworkAddressUtility
    {
        /// <summary>
        /// Get the broadcast address based on the subnet mask.
        /// </summary>
        /// <param name="networkAddress">Network address of the device</param>
        /// <param name="subnetMask">Subnet mask</param>
        /// <returns>The broadcast address</returns>
        /// <exception cref="ArgumentNullException">if the network address or the subnetmask is null</exception>
        public static IPAddress GetBroadcastAddress(IPAddress networkAddress, IPAddress subnetMask)
        {
            if (networkAddress == null)
            {
                throw new ArgumentNullException(nameof(networkAddress));
            }

            if (subnetMask == null)
            {
                throw new ArgumentNullException(nameof(subnetMask));
            }

            // Both values are read in the same machine order, so the bitwise OR works per byte and
            // the bytes go back out in their original order.
            var networkAddressBytes = BitConverter.ToUInt32(networkAddress.GetAddressBytes(), 0);
            var subnetAddressBytes = BitConverter.ToUInt32(subnetMask.GetAddressBytes(), 0);

            return new IPAddress(BitConverter.GetBytes(networkAddressBytes | (~subnetAddressBytes)));
        }

        /// <summary>
        /// Converts to ip address.
        /// </summary>
        /// <param name="inputIp">The input ip byte array.</param>
        /// <returns>The corresponding ip address</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentException"></exception>
        public static IPAddress ConvertToIpAddress(byte[] inputIp)
        {
            if (inputIp == null)
            {
                throw new ArgumentNullException(nameof(inputIp));
            }

            // Only exactly 4 bytes are accepted, so IPv4 only.
            if (inputIp.Length <= 3 || inputIp.Length > 4)
            {
                throw new ArgumentException(nameof(inputIp));
            }

            var ip = string.Empty;
            for (var i = 0; i < inputIp.Length; i++)
            {
                if (i == 3)
                {
                    ip += inputIp[i];
                }
                else
                {
                    ip += inputIp[i] + ".";
                }
            }

            return IPAddress.Parse(ip);
        }
    }
}
