using System.Net;
using System.Net.NetworkInformation;

namespace Siemens.Rtls.Discovery
{
    /// <summary>
    /// The holder class for the firmware data
    /// </summary>
    internal class FirmwareData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareData"/> class.
        /// </summary>
        /// <param name="deviceIp">The device ip.</param>
        /// <param name="macAddress">The mac address.</param>
        /// <param name="firmwareInfo">The firmware information.</param>
        public FirmwareData(IPAddress deviceIp, PhysicalAddress macAddress, string firmwareInfo)
        {
            // The values are stored as given; the constructor checks none of them.
            DeviceIp = deviceIp;
            MacAddress = macAddress;
            FirmwareInfo = firmwareInfo;
        }

        /// <summary>
        /// Gets or sets the device ip.
        /// </summary>
        /// <value>
        /// The device ip.
        /// </value>
        public IPAddress DeviceIp { get; internal set; }

        /// <summary>
        /// Gets or sets the mac address.
        /// </summary>
        /// <value>
        /// The mac address.
        /// </value>
        public PhysicalAddress MacAddress { get; internal set; }

        /// <summary>
        /// Gets or sets the firmware information.
        /// </summary>
        /// <value>
        /// The firmware information.
        /// </value>
        public string FirmwareInfo { get; internal set; }
    }
}
