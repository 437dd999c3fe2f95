using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace Ixvalia.Pni.TftpServer
{
    /// <summary>
    /// Static members are process-wide, so JobIdentifier and ProgressStatus are shared by every
    /// server in the process.
    /// </summary>
    public static class TftpServerUtility
    {
        /// <summary>
        ///     Gets or sets the job identifier.
        /// </summary>
        /// <value>
        ///     The job identifier.
        /// </value>
        public static string JobIdentifier { get; set; }

        /// <summary>
        ///     Progress status of the download. Has to be delegated while adding this library.
        /// </summary>
        /// <value>
        ///     Shows the download progress.
        /// </value>
        public static Action<string, int> ProgressStatus { get; set; }

        /// <summary>
        /// Check port, if port is already been used by other services and return results.
        /// </summary>
        /// <param name="port"></param>
        /// <returns>
        /// false, if issue is found where port was not available to bind.
        /// true, if port is available to bind.
        /// </returns>
        public static bool CheckPortAvailability(int port)
        {
            var isAvailable = true;

            // Evaluate the current system udp and tcp listeners. This is the same information provided
            // by the netstat command line application, just in .Net strongly-typed object
            // form.  We will look through the list, and if the port we would like to use
            // is occupied, we will set isAvailable to false.
            var endpoints = new List<IPEndPoint>();
            // Both UDP and TCP listeners on any local address are checked, so a port held only by
            // TCP also reports unavailable.
            var ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();

            // getting UDP listeners.
            var udp = ipGlobalProperties.GetActiveUdpListeners().ToList();

            // getting TCP listeners
            udp.AddRange(ipGlobalProperties.GetActiveTcpListeners().ToList());

            endpoints.AddRange(udp);

            foreach (var endpointInformation in endpoints)
            {
                if (endpointInformation.Port != port)
                {
                    continue;
                }

                isAvailable = false;
                break;
            }

            return isAvailable;
        }

        /// <summary>
        /// Configure Internal TFTP Server, which is deligated along with Ixvalia HW config
        /// </summary>
        /// <param name="tftpServer">TFTP Interface Object</param>
        /// <param name="tftpServerAddress">Server IP address as string</param>
        /// <param name="rootDirectoryPath">Root directory to be added while the process implemented</param>
        /// <param name="tftpPort">The port number where it needs to be configured.</param>
        /// <returns>
        /// bool, true if configuration is done.
        /// </returns>
        /// <exception cref="ArgumentNullException">Found null exception while configuring</exception>
        /// <exception cref="FormatException">Found formatexception while parsing</exception>
        /// <exception cref="ArgumentException">File path object received is null.</exception>
        /// <exception cref="System.Security.SecurityException">No access</exception>
        /// <exception cref="DirectoryNotFoundException">Directory not found for the path where we need to add new directory</exception>
        /// <exception cref="PathTooLongException">While file path is too large</exception>
        /// <exception cref="IOException">Contains details about application exception.</exception>
        /// <exception cref="UnauthorizedAccessException">No access to the path</exception>
        public static bool ConfigureInternalServer(IListenServer tftpServer, string tftpServerAddress, string rootDirectoryPath, int tftpPort)
        {
            // A null server, an empty address or root, or a port of zero or below returns false
            // without touching the server.
            if (tftpServer != null && !string.IsNullOrEmpty(tftpServerAddress) && !string.IsNullOrEmpty(rootDirectoryPath) && tftpPort > 0)
            {
                // A running server counts as success, and the new address, port and root directory
                // are ignored until it is shut down.
                if (tftpServer.ServerStatus)
                {
                    return true;
                }

                // IPAddress.Parse throws FormatException on bad text instead of returning false.
                var serverEndpoint = IPAddress.Parse(tftpServerAddress);
                tftpServer.SetServerIp(serverEndpoint, tftpPort, rootDirectoryPath);
                tftpServer.Start();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Close intrernal server for TFTP service for HWConfig
        /// </summary>
        /// <param name="tftpServer"></param>
        public static void CloseInternalServer(IListenServer tftpServer)
        {
            // Shutdown runs only while ServerStatus is true, so closing twice or closing a stopped
            // server does nothing.
            if (tftpServer != null && tftpServer.ServerStatus == true)
            {
                tftpServer.Shutdown();
            }
        }
    }
}
