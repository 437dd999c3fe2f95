using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using Akka.Actor;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Logger;
using Siemens.Rtls.Interfaces;

namespace Siemens.Rtls.Discovery
{
    internal class SetupBuilderActor : ReceiveActor
    {
        /// <summary>
        /// The setup record after the opcode is 4+1+1+1+1+4+4+48+48+8 = 120 bytes; Unpack rejects a
        /// reply whose remainder is any other length.
        /// </summary>
        private const string RtlsDeviceInfoFormat = "!4sBBBB4s4s48s48s8s";
        /// <summary>
        /// Describes the 48-byte channel block at index 7 of the setup record; 'x' skips one byte
        /// and yields no value, so the port is at index 3 and the address at index 5.
        /// </summary>
        private const string LocatinMgrInfoFormat = "!BBBxHH4sBBBB2sBB12s16s";
        /// <summary>
        /// Static, so it is shared by every instance and holds only the most recently parsed
        /// record.
        /// </summary>
        internal static SetupRecordData _SetupRecordData;
        private EventLogger _Log;
        private const string _ReceiveComplete = "ReceiveComplete";
        /// <summary>
        /// Initializes a new instance of the <see cref="SetupBuilderActor" /> class.
        /// </summary>
        /// <param name="_SetupDataReceivedForDevices">The setup data received for devices.</param>
        /// <param name="log">The log passed from the previous actor for keeping it consistent.</param>
        public SetupBuilderActor(IList<IPAddress> _SetupDataReceivedForDevices, EventLogger log)
        {
            _Log = log;
            // A device reply tagged with the address it came from.
            Receive<(IPAddress endpointAdd, byte[] deviceResponse)>(responseInfo =>
            {
                _Log.InfoEvent(LogScenarioEvent.DiscoveryResponse, "Inside the setup builder receive method received the response from {endpoint}", responseInfo.endpointAdd);
                // The list is shared with the caller and de-duplicates replies: a device that
                // answers twice is parsed and reported only once. The builders of every scanned
                // interface share it, each on its own thread, so it is locked.
                lock (_SetupDataReceivedForDevices)
                if (!_SetupDataReceivedForDevices.Contains(responseInfo.endpointAdd))
                {
                    ParseDeviceInformation(responseInfo.endpointAdd, responseInfo.deviceResponse);
                    // The address is added after parsing, so a reply that throws while parsing is
                    // not marked as received and a later reply from that device is still parsed.
                    _SetupDataReceivedForDevices.Add(responseInfo.endpointAdd);
                }
            });

            // An actor reference is taken as a request to send the setup-record query through that
            // actor, with this actor as the reply target.
            Receive<IActorRef>(deviceCommunucator =>
            {
                _Log.DebugEvent(LogScenarioEvent.DiscoveryResponse, "Inside the setup builder receive method for sending the query request");
                // Packs the opcode as a 4-byte unsigned value in network order; 0xf8 becomes 00 00
                // 00 F8.
                var responseDataToSend = PacketBuilderExtractor.Pack("!I", OperationCode.QuerySetupRecord);
                deviceCommunucator?.Tell((Self, responseDataToSend));
            });

            Receive<string>(setupDiscoveryComplete =>
            {
                // Only the exact completion word, ignoring case, reports to the parent and stops
                // this actor; other strings are ignored.
                if (setupDiscoveryComplete.Equals(_ReceiveComplete, StringComparison.CurrentCultureIgnoreCase))
                {
                    Context?.Parent?.Tell(RtlsDiscoveryState.DataReceived);
                    Context.Stop(Self);
                }
            });
        }

        /// <summary>
        ///  Parse the setup information for rtlsDevice.
        /// </summary>
        /// <param name="endPointAddres">End point ip address.</param>
        /// <param name="deviceResponseData">Device response information.</param>
        public void ParseDeviceInformation(IPAddress endPointAddres, byte[] deviceResponseData)
        {
            if (deviceResponseData == null)
            {
                throw new ArgumentNullException(nameof(deviceResponseData));
            }

            // Assumes at least 4 bytes; a shorter reply throws from the copy before any opcode
            // check.
            var discoveryOpcodeReply = new byte[4];
            Array.ConstrainedCopy(deviceResponseData, 0, discoveryOpcodeReply, 0, 4);
            var requestedOperation = PacketBuilderExtractor.Unpack("!I", discoveryOpcodeReply).FirstOrDefault();

            // Replies with any other opcode are dropped without reporting anything.
            if (requestedOperation != null && requestedOperation.Equals((uint)OperationCode.SetupRecord))
            {
                // Strips the 4-byte opcode; the remaining 120 bytes must match
                // RtlsDeviceInfoFormat exactly.
                var byteFormattedData = new byte[deviceResponseData.Length - 4];
                Array.ConstrainedCopy(deviceResponseData, 4, byteFormattedData, 0, deviceResponseData.Length - 4);
                var setupRecordData = PacketBuilderExtractor.Unpack(RtlsDeviceInfoFormat, byteFormattedData);
                // Fetch the required information from the response
                var rtlsUnicastData = FetchRtlsGatewayInfo(endPointAddres, setupRecordData);
                var locatingMgrData = FetchLocatingMgrIpFromChannelData(setupRecordData);
                var setupRecord = new SetupRecordData(rtlsUnicastData.rtlsIp,
                    rtlsUnicastData.rtlsSubnet,
                    rtlsUnicastData.rtlsGateway,
                    rtlsUnicastData.isDHCPEnabled,
                    locatingMgrData.locatingMgrIp,
                    locatingMgrData.portNumber);
                // Stored before the parent is told, so the static field already holds this record
                // when the message is sent.
                _SetupRecordData = setupRecord;
                _Log.InfoEvent(LogScenarioEvent.DiscoveryResponse, "Device IP: {deviceIp} Subnet: {subnet} Gateway address: {gatewayAdd} Is Dhcp enabled: {isDhcpEnabled} Locating Manager Ip Addresss : {locManager}", rtlsUnicastData.rtlsIp, rtlsUnicastData.rtlsSubnet, rtlsUnicastData.rtlsGateway, rtlsUnicastData.isDHCPEnabled, locatingMgrData);
                Context?.Parent?.Tell(setupRecord);
            }
        }

        /// <summary>
        /// Fetches the RTLS ip and subnet info.
        /// </summary>
        /// <param name="setupRecordData">RTLS ip</param>
        /// <param name="endPointAddress">The endpoint address</param>
        /// <returns>
        /// Returns rtls Ip ,Subnet mask, Gateway and is dhcp or manual
        /// </returns>
        private static (IPAddress rtlsIp, int rtlsSubnet, IPAddress rtlsGateway, bool isDHCPEnabled) FetchRtlsGatewayInfo(IPAddress endPointAddress, object[] setupRecordData)
        {
            // Field 0 is the 4-byte device address; ConvertToIpAddress throws on any other length.
            var rtlsIp = NetworkAddressUtility.ConvertToIpAddress((byte[])setupRecordData[0]);
            // For devices with restricted firmware setup till date we have observed ip returned is 0.0.0.0 so replacing it with the endpoint ip
            var isRtlsIpRestricted = false;
            // Any address whose text starts with "0" is replaced by the address the reply came
            // from, and the flag is set.
            if (rtlsIp != null && rtlsIp.ToString().StartsWith("0", StringComparison.CurrentCultureIgnoreCase))
            {
                rtlsIp = endPointAddress;
                isRtlsIpRestricted = true;
            }
            // Field 3 is the fourth single byte, read as the subnet mask depth, so the value is
            // always 0 to 255.
            var rtlsSubnet = int.Parse(setupRecordData[3].ToString(), CultureInfo.InvariantCulture);
            // Field 6 is the third 4-byte block in the record.
            var rtlsGateway = NetworkAddressUtility.ConvertToIpAddress((byte[])setupRecordData[6]);
            // The fourth value comes from the address substitution above, yet the caller stores it
            // as the DHCP flag.
            return (rtlsIp, rtlsSubnet, rtlsGateway, isRtlsIpRestricted);
        }

        /// <summary>
        /// Fetches the locating manager ip  port from channel data.
        /// </summary>
        /// <param name="setupRecordData">The setup record data.</param>
        /// <returns>The locating manager ip address and port number</returns>
        private static (IPAddress locatingMgrIp, ushort portNumber) FetchLocatingMgrIpFromChannelData(object[] setupRecordData)
        {
            // Field 7 is the 48-byte channel block and must be exactly 48 bytes for this format.
            var locatingManagerData = PacketBuilderExtractor.Unpack(LocatinMgrInfoFormat, (byte[])setupRecordData[7]);
            var locatingMgrIp = NetworkAddressUtility.ConvertToIpAddress((byte[])locatingManagerData[5]);
            // The port is stored little-endian, so the big-endian field is byte-swapped: 10 27 gives 10000.
            var port = (ushort)((ushort)locatingManagerData[3] >> 8 | (ushort)locatingManagerData[3] << 8);
            return (locatingMgrIp, port);
        }
    }
}
