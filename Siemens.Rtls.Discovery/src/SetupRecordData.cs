using System.Net;

namespace Siemens.Rtls.Discovery
{
    /// <summary>
    /// The object holder class for the setup record datas.
    /// </summary>
    internal class SetupRecordData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SetupRecordData"/> class.
        /// </summary>
        /// <param name="deviceIpAddress">The device ip address.</param>
        /// <param name="subnetMaskDepth">The subnet mask depth.</param>
        /// <param name="gatewayIpAddress">The gateway ip address.</param>
        /// <param name="isDhcpEnabled">if set to <c>true</c> [is DHCP enabled].</param>
        /// <param name="locatingManagerIpAddress">The locating manager ip address.</param>
        /// <param name="port">The port.</param>
        public SetupRecordData(IPAddress deviceIpAddress, int subnetMaskDepth, IPAddress gatewayIpAddress, bool isDhcpEnabled, IPAddress locatingManagerIpAddress, ushort port)
        {
            // The values are stored as given, with no checks; SubnetMaskDepth is taken as-is from
            // the reply.
            DeviceIpAddress = deviceIpAddress;
            SubnetMaskDepth = subnetMaskDepth;
            GatewayIpAddress = gatewayIpAddress;
            IsDhcpEnabled = isDhcpEnabled;
            LocatingManagerIpAddress = locatingManagerIpAddress;
            // The port decoded from the channel block is stored as OwnPort.
            OwnPort = port;
        }

        /// <summary>
        /// Gets the device ip address.
        /// </summary>
        public IPAddress DeviceIpAddress { get; internal set; }

        /// <summary>
        /// Gets the subnet mask depth.
        /// </summary>
        public int SubnetMaskDepth { get; internal set; }

        /// <summary>
        ///  Gets the gateway ip address.
        /// </summary>
        public IPAddress GatewayIpAddress { get; internal set; }

        /// <summary>
        /// Gets the locating manager ip address.
        /// </summary>
        public IPAddress LocatingManagerIpAddress { get; internal set; }

        /// <summary>
        ///  Gets a value indicating whether this instance is DHCP enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is DHCP enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsDhcpEnabled { get; internal set; }

        /// <summary>
        /// Gets the own port.
        /// </summary>
        public ushort OwnPort { get; internal set; }
    }
}
