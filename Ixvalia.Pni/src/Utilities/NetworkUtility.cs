/*
 * Checks whether a host answers ICMP echo. Each attempt uses an empty payload, a 120 ms timeout
 * and the don't-fragment option. CheckConnection repeats single pings until one succeeds or the
 * attempts run out.
 */
using System.Net.NetworkInformation;

namespace Ixvalia.Pni.Utilities
{
    public static class NetworkUtility
    {
        private static readonly byte[] _Buffer = new byte[] { };
        private static readonly int _Timeout = 120;
        private static readonly PingOptions _PingOptions = new PingOptions() { DontFragment = true };
        /// <summary>
        /// Check the connection to the device to the given ip
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="retries"></param>
        /// <returns></returns>
        public static bool CheckConnection(string ipAddress, int retries = 0)
        {
            bool pingSuccessful = false;
            if (string.IsNullOrEmpty(ipAddress) == false)
            {
                // A retries value of 0 means one attempt, and 3 means up to three attempts that
                // stop at the first success. A negative value means no attempt, so the method
                // returns false. Exceptions thrown by Ping.Send are not caught here.
                for (int count = retries == 0 ? 1 : retries; count > 0; count -= 1)
                {
                    pingSuccessful = Ping(ipAddress);
                    if (pingSuccessful)
                        break;
                }
            }
            return pingSuccessful;
        }

        private static bool Ping(string ipaddress)
        {
            using (Ping p = new Ping())
            {
                PingReply c = p.Send(ipaddress, _Timeout, _Buffer, _PingOptions);
                if(c!=null)
                    return (c.Status == IPStatus.Success);
            }

            return false;
        }
    }

    
}
