using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Ixvalia.Pni.Discovery.Utils
{
    public static class IpRangeHelper
    {
        #region ~ Static Methods ~

        /// <summary>
        /// Gets the IP addresses.
        /// </summary>
        /// <param name="ipRangeTextExpression"></param>
        /// <returns></returns>
        public static IList<IPAddress> GetIpAddresses(string ipRangeTextExpression)
        {
            IList<IPAddress> ipAddresses = new List<IPAddress>();
            ParseIpRangeExpression(ref ipAddresses, ipRangeTextExpression);

            return ipAddresses.Distinct().ToList();
        }

        #endregion

        #region ~ Static Private Methods ~

        /// <summary>
        /// Parses the ip range expression.
        /// </summary>
        /// <param name="ipAddresses"></param>
        /// <param name="ipRangeTextExpression"></param>
        private static void ParseIpRangeExpression(ref IList<IPAddress> ipAddresses, string ipRangeTextExpression)
        {
            // A comma at index 0 leaves the whole text as one entry, which then fails to parse.
            foreach (var ipRange in ipRangeTextExpression.IndexOf(",", StringComparison.Ordinal) > 0
                ? ipRangeTextExpression.Split(',')
                : new string[] { ipRangeTextExpression })
            {
                var trimmedRange = ipRange.Trim();

                // The dash check comes first, so an entry holding both "-" and "/" is handled as a
                // from-to range.
                if (IsFromToRange(trimmedRange))
                {
                    ParseFromToRange(ref ipAddresses, trimmedRange);
                }
                else if (IsSubnetRange(trimmedRange))
                {
                    ParseSubnetRange(ref ipAddresses, trimmedRange);
                }
                else
                {
                    ParseSingleIp(ref ipAddresses, trimmedRange);
                }
            }

        }

        #region FROM - TO

        /// <summary>
        /// Determines whether [is from to range] [the specified ip range].
        /// </summary>
        /// <param name="ipRange"></param>
        /// <returns></returns>
        private static bool IsFromToRange(string ipRange)
        {
            return ipRange.IndexOf("-", StringComparison.Ordinal) > 0;
        }

        /// <summary>
        /// Parses the range of the ip.
        /// </summary>
        /// <param name="ipAddresses"></param>
        /// <param name="ipRange"></param>
        private static void ParseFromToRange(ref IList<IPAddress> ipAddresses, string ipRange)
        {
            var split = ipRange.Split('-');
            var fromValue = split[0].Trim();
            var toValue = split[1].Trim();

            if (toValue.Contains("*"))
            {
                toValue = GetToValueFromWildCard(fromValue);
            }

            GetIpRange(fromValue, toValue, ref ipAddresses);
        }

        /// <summary>
        /// Gets all ip from wild card.
        /// </summary>
        /// <param name="fromValue">From value.</param>
        /// <returns></returns>
        private static string GetToValueFromWildCard(string fromValue)
        {
            return fromValue.Substring(0, fromValue.LastIndexOf('.') + 1) + "255";
        }

        #endregion

        #region SUBNET

        /// <summary>
        /// Determines whether [is subnet range] [the specified ip range].
        /// </summary>
        /// <param name="ipRange"></param>
        /// <returns></returns>
        private static bool IsSubnetRange(string ipRange)
        {
            return ipRange.IndexOf("/", StringComparison.Ordinal) > 0;
        }

        /// <summary>
        /// Parses the subnet range.
        /// </summary>
        /// <param name="ipAddresses"></param>
        /// <param name="ipRange"></param>
        private static void ParseSubnetRange(ref IList<IPAddress> ipAddresses, string ipRange)
        {
            var split = ipRange.Split('/');
            var ipValue = split[0].Trim();
            // A prefix that is not a number throws FormatException.
            var subnetMask = int.Parse(split[1].Trim());

            GetStartAndEndIpAddressesOfSubnet(ipValue, subnetMask, out var startIpAddress, out var endIpAddress);

            GetIpRange(startIpAddress, endIpAddress, ref ipAddresses);
        }

        /// <summary>
        /// Gets the start and end ip addresses of subnet.
        /// </summary>
        /// <param name="ipValue"></param>
        /// <param name="subnetMask"></param>
        /// <param name="startIpAddress"></param>
        /// <param name="endIpAddres"></param>
        private static void GetStartAndEndIpAddressesOfSubnet(string ipValue, int subnetMask, out IPAddress startIpAddress, out IPAddress endIpAddres)
        {
            // e.g. prefix 24 gives 0xFFFFFF00; prefixes of 32 or more give a mask of all ones,
            // i.e. a single address.
            var subnetMaskValue = subnetMask >= 32 ? -1 : ~(-1 >>> subnetMask);
            var ipAddress = IPAddress.Parse(ipValue);

            var ip4Bytes = ipAddress.GetAddressBytes();
            // Reversed so the mask bytes follow network order, matching GetAddressBytes.
            var maskBytes = BitConverter.GetBytes((uint)subnetMaskValue).Reverse().ToArray();

            var startIpBytes = new byte[ip4Bytes.Length];
            var endIpBytes = new byte[ip4Bytes.Length];

            for (var i = 0; i < ip4Bytes.Length; i++)
            {
                startIpBytes[i] = (byte)(ip4Bytes[i] & maskBytes[i]);
                endIpBytes[i] = (byte)(ip4Bytes[i] | ~maskBytes[i]);
            }

            startIpAddress = new IPAddress(startIpBytes);
            endIpAddres = new IPAddress(endIpBytes);
        }

        #endregion

        /// <summary>
        /// Gets the IP range.
        /// </summary>
        /// <param name="fromValue">From value.</param>
        /// <param name="toValue">To value.</param>
        /// <param name="ipAddresses"></param>
        private static void GetIpRange(string fromValue, string toValue, ref IList<IPAddress> ipAddresses)
        {
            GetIpRange(IPAddress.Parse(fromValue), IPAddress.Parse(toValue), ref ipAddresses);
        }

        /// <summary>
        /// Gets the IP range.
        /// </summary>
        /// <param name="startIpAddess">The Start IP address.</param>
        /// <param name="endIpAddress">The end IP address.</param>
        /// <param name="ipAddresses"></param>
        /// <returns></returns>
        private static void GetIpRange(IPAddress startIpAddess, IPAddress endIpAddress, ref IList<IPAddress> ipAddresses)
        {
            // Compared as packed integers; a start address above the end one adds nothing.
            var ipAdress = startIpAddess.ToUint();
            var endAddress = endIpAddress.ToUint();

            while (ipAdress <= endAddress)
            {
                // Swapped because the IPAddress(long) constructor expects the value in network
                // byte order.
                ipAddresses.Add(new IPAddress(ipAdress.Reverse()));
                if (ipAdress == endAddress)
                {
                    break;
                }
                ipAdress++;
            }
        }

        /// <summary>
        /// Adds a single IP address.
        /// </summary>
        /// <param name="ipAddresses">IP Addresses</param>
        /// <param name="ipRange">The IP range.</param>
        private static void ParseSingleIp(ref IList<IPAddress> ipAddresses, string ipRange)
        {
            ipAddresses.Add(IPAddress.Parse(ipRange));
        }

        #endregion
    }
}
