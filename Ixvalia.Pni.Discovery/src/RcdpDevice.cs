/*
 * Stores the identity, network settings and I&M text fields of one device found through the Rcdp
 * protocol, keyed by its MAC address. Each constructor chains to the MAC-only one and optionally
 * adds a sequence number or a basic network and name set. The detail fields are filled later,
 * either from explicit values or from a decoded RcdpV3Packet. The explicit-values overload also
 * sets SequenceNumber, while the packet overload leaves it as it was. UpdateData overwrites only
 * the network settings, the MAC and the three system text fields, and leaves the version, serial
 * and revision data untouched.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Discovery.Packets;

namespace Ixvalia.Pni.Discovery
{
    public class RcdpDevice : IRcdpDevice
    {
        /// <summary>
        /// The MAC is the only value every instance gets at construction. All other properties stay
        /// null or zero until a later constructor step or method sets them.
        /// </summary>
        public RcdpDevice(PhysicalAddress macAddress)
        {
            MacAddress = macAddress;
        }

        /// <summary>
        /// Records the sequence number for a device that is known only by MAC so far.
        /// </summary>
        public RcdpDevice(PhysicalAddress macAddress, ushort sequenceNumber) 
            : this(macAddress)
        {
            SequenceNumber = sequenceNumber;
        }
        /// <summary>
        /// Sets the network settings and the name at creation; the I&amp;M fields stay null until
        /// InitializeDeviceDetails runs.
        /// </summary>
        public RcdpDevice(PhysicalAddress macAddress, IPAddress ipAddress, IPAddress subnetMask, IPAddress gateway, string systemName)
            : this(macAddress)
        {
            IpAddress = ipAddress;
            SubnetMask = subnetMask;
            Gateway = gateway;
            SystemName = systemName;
        }

        #region IDeviceImData

        /// <summary>
        /// Fixed to Rcdp for every instance; the other device classes take their protocol value
        /// from their constructor instead.
        /// </summary>
        public IxvaliaProtocolType IxvaliaProtocol { get; } = IxvaliaProtocolType.Rcdp;
        public string DevicePendingBootSwVersion { get; private set; }
        public string SystemName { get; private set; }
        public string SystemLocation { get; private set; }
        public string DevicePendingMainSwVersion { get; private set; }
        public string SystemContact { get; private set; }
        public string SystemDescription { get; private set; }
        public string DeviceBootSwVersion { get; private set; }
        public int DeviceCommIdentify { get; private set; }
        public string DeviceMainSwVersion { get; private set; }
        public string DeviceSerialNumber { get; private set; }
        public int DeviceCfgRevision { get; private set; }
        public PhysicalAddress MacAddress { get; private set; }
        /// <summary>
        /// This is the only property here with a public setter, so code outside the class can
        /// change the IP address without going through UpdateData.
        /// </summary>
        public IPAddress IpAddress { get; set; }
        public IPAddress SubnetMask { get; private set; }
        public IPAddress Gateway { get; private set; }

        #endregion

        /// <summary>
        /// Zero unless a constructor, the explicit-values InitializeDeviceDetails or
        /// UpdateSeqNumber sets it.
        /// </summary>
        public ushort SequenceNumber { get; private set; }

        /// <summary>
        /// Overwrites every I&amp;M, network and sequence field in one call, including with nulls
        /// if nulls are passed; the MAC is not changed.
        /// </summary>
        public void InitializeDeviceDetails(string devicePendingBootSwVersion,
                                     string systemName,
                                     string systemLocation,
                                     string devicePendingMainSwVersion,
                                     string systemContact,
                                     string systemDescription,
                                     string deviceBootSwVersion,
                                     int deviceCommIdentify,
                                     string deviceMainSwVersion,
                                     string deviceSerialNumber,
                                     int deviceCfgRevision,
                                     IPAddress ipAddress,
                                     IPAddress subnetMask,
                                     IPAddress gateway,
                                     ushort sequenceNumber)
        {
            DevicePendingBootSwVersion = devicePendingBootSwVersion;
            SystemName = systemName;
            SystemLocation = systemLocation;
            DevicePendingMainSwVersion = devicePendingMainSwVersion;
            SystemContact = systemContact;
            SystemDescription = systemDescription;
            DeviceBootSwVersion = deviceBootSwVersion;
            DeviceCommIdentify = deviceCommIdentify;
            DeviceMainSwVersion = deviceMainSwVersion;
            DeviceSerialNumber = deviceSerialNumber;
            DeviceCfgRevision = deviceCfgRevision;
            IpAddress = ipAddress;
            SubnetMask = subnetMask;
            Gateway = gateway;
            SequenceNumber = sequenceNumber;
        }
        /// <summary>
        /// Changes only the sequence counter and leaves every other field as it was.
        /// </summary>
        public void UpdateSeqNumber(ushort sequenceNumber)
        {
            SequenceNumber = sequenceNumber;
        }
        /// <summary>
        /// Copies the packet's fields across, taking the gateway from DefaultGateway.
        /// SequenceNumber and MacAddress are not touched, so they keep whatever value the device
        /// already had.
        /// </summary>
        public void InitializeDeviceDetails(RcdpV3Packet rcdpPacket)
        {
            DevicePendingBootSwVersion = rcdpPacket.DevicePendingBootSwVersion;
            SystemName = rcdpPacket.SystemName;
            SystemLocation = rcdpPacket.SystemLocation;
            DevicePendingMainSwVersion = rcdpPacket.DevicePendingMainSwVersion;
            SystemContact = rcdpPacket.SystemContact;
            SystemDescription = rcdpPacket.SystemDescription;
            DeviceBootSwVersion = rcdpPacket.DeviceBootSwVersion;
            DeviceCommIdentify = rcdpPacket.DeviceCommIdentify;
            DeviceMainSwVersion = rcdpPacket.DeviceMainSwVersion;
            DeviceSerialNumber = rcdpPacket.DeviceSerialNumber;
            DeviceCfgRevision = rcdpPacket.DeviceCfgRevision;
            IpAddress = rcdpPacket.IpAddress;
            SubnetMask = rcdpPacket.SubnetMask;
            Gateway = rcdpPacket.DefaultGateway;
        }

        /// <summary>
        /// Unlike the InitializeDeviceDetails overloads, this method can replace the MAC. It leaves
        /// the version, serial, description and revision fields unchanged.
        /// </summary>
        public void UpdateData(IPAddress ipAddress,
                               IPAddress subnetMask,
                               IPAddress gateway,
                               string systemName,
                               string systemLocation,
                               string systemContact,
                               PhysicalAddress macAddress)
        {
            IpAddress = ipAddress;
            SubnetMask = subnetMask;
            Gateway = gateway;
            MacAddress = macAddress;
            SystemName = systemName;
            SystemLocation = systemLocation;
            SystemContact = systemContact;
        }

        /// <summary>
        /// Builds one "Name : value" line for each field, each ending in "\n". A null string or
        /// address prints as empty text after the colon. MacAddress and SequenceNumber are not
        /// printed.
        /// </summary>
        public override string ToString()
        {
            StringBuilder output = new StringBuilder();

            output.Append("DevicePendingBootSwVersion : " + DevicePendingBootSwVersion + "\n");
            output.Append("SystemName : " + SystemName + "\n");
            output.Append("SystemLocation : " + SystemLocation + "\n");
            output.Append("DevicePendingMainSwVersion : " + DevicePendingMainSwVersion + "\n");
            output.Append("SystemContact : " + SystemContact + "\n");
            output.Append("SystemDescription : " + SystemDescription + "\n");
            output.Append("DeviceBootSwVersion : " + DeviceBootSwVersion + "\n");
            output.Append($"DeviceCommIdentify : {DeviceCommIdentify}\n");
            output.Append("DeviceMainSwVersion : " + DeviceMainSwVersion + "\n");
            output.Append("DeviceSerialNumber : " + DeviceSerialNumber + "\n");
            output.Append($"DeviceCfgRevision : {DeviceCfgRevision}\n");
            output.Append($"IpAddress : {IpAddress}\n");
            output.Append($"SubnetMask : {SubnetMask}\n");
            output.Append($"Gateway : {Gateway}\n");

            return output.ToString();
        }
    }
}
