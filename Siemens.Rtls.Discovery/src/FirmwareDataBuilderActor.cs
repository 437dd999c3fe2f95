/*
 * An actor that sends the firmware query through one communicator and turns each reply into a
 * FirmwareData message for the discovery actor. When it receives a communicator reference, it
 * packs the QueryFirmwareInformation opcode and asks the communicator to broadcast it, naming
 * itself as the reply target. Each (address, bytes) reply is parsed at most once per address,
 * because all builders share one list of addresses and check it under a lock. When the
 * "ReceiveComplete" string arrives, it reports FirmwareDetailsAvailable to its creator and stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using Akka.Actor;
using Siemens.Rtls.Interfaces;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Logger;

namespace Siemens.Rtls.Discovery
{
    internal class FirmwareDataBuilderActor : ReceiveActor
    {
        private IActorRef _RtlsDiscoveryActor;
        /// <summary>
        /// Three fields of 16, 4 and 6 bytes, which together give FirmwareInfoSize.
        /// </summary>
        const string FirmwareInfoFormat = "!16s4s6s";
        private const int OperationCodeSize = 4;
        private const int FirmwareInfoSize = 16 + 4 + 6;
        private const string _ReceiveComplete = "ReceiveComplete";
        /// <summary>
        /// Static, so every builder instance writes the same field and the most recently parsed
        /// reply wins.
        /// </summary>
        internal static FirmwareData _FirmwareData;
        private EventLogger _Log;

        /// <summary>
        /// The address list passed in is shared with the builders of the other interfaces.
        /// </summary>
        public FirmwareDataBuilderActor(IActorRef discoveryServiceActor, IList<IPAddress> _FirmwareDataReceivedForDevices, EventLogger log)
        {
            _RtlsDiscoveryActor = discoveryServiceActor;
            _Log = log;
            // The address is added only after parsing returns, so a reply whose parse throws
            // leaves its address free for a later reply.
            Receive<(IPAddress, byte[])>(responseInfo =>
            {
                // The builders of every scanned interface share the list, each on its own thread.
                lock (_FirmwareDataReceivedForDevices)
                if (!_FirmwareDataReceivedForDevices.Contains(responseInfo.Item1))
                {
                    ParseDeviceInformation(responseInfo.Item1,responseInfo.Item2);
                    _FirmwareDataReceivedForDevices.Add(responseInfo.Item1);    
                }
            });
            Receive<IActorRef>(deviceCommunucator =>
            {
                _Log.InfoEvent(LogScenarioEvent.BUSINESS_FLOW,"Inside the firmware send request receiver");
                var dataToSend = PacketBuilderExtractor.Pack("!I",
                    new object[] {OperationCode.QueryFirmwareInformation});
                // Self is given as the requester, so the replies and the completion string come
                // back to this actor.
                deviceCommunucator?.Tell((Self,dataToSend));
            });
            Receive<string>(firmwareDiscoveryComplete =>
            {
                // Any other string is ignored.
                if (firmwareDiscoveryComplete.Equals(_ReceiveComplete,StringComparison.CurrentCultureIgnoreCase))
                {
                    _Log.InfoEvent(LogScenarioEvent.BUSINESS_FLOW,"Received firmware complete");
                    discoveryServiceActor.Tell(RtlsDiscoveryState.FirmwareDetailsAvailable);
                    
                    // Replies that arrive after the stop are no longer parsed by this actor.
                    Context.Stop(Self);
                }
            });
        }

        /// <summary>
        /// This is execution logic on how to parse the incoming firmware information response.
        /// </summary>
        /// <param name="deviceResponseData"></param>
        public void ParseDeviceInformation(IPAddress endPointAddres, byte[] deviceResponseData)
        {
            if (deviceResponseData == null)
            {
                throw new ArgumentNullException(nameof(deviceResponseData));
            }

            // A reply shorter than the 4-byte opcode cannot be identified and is skipped.
            if (deviceResponseData.Length < OperationCodeSize)
            {
                _Log.DebugEvent(LogScenarioEvent.BUSINESS_FLOW, "Ignoring response of {length} bytes from {deviceIp}", deviceResponseData.Length, endPointAddres);
                return;
            }

            // The first 4 bytes hold the opcode, unpacked as an unsigned integer.
            var rawByte = new byte[4];
            Array.ConstrainedCopy(deviceResponseData, 0, rawByte, 0, 4);
            var firstKey = PacketBuilderExtractor.Unpack("!I", rawByte).FirstOrDefault();
            // Replies that carry any other opcode are dropped without logging.
            if (firstKey!=null && firstKey.Equals((uint) OperationCode.FirmwareInformation))
            {
                // The payload after the opcode must hold at least 26 bytes for the unpack format.
                // Any extra bytes are ignored.
                if (deviceResponseData.Length - OperationCodeSize < FirmwareInfoSize)
                {
                    _Log.DebugEvent(LogScenarioEvent.BUSINESS_FLOW, "Ignoring firmware response of {length} bytes from {deviceIp}", deviceResponseData.Length, endPointAddres);
                    return;
                }

                var firmwareData = new byte[FirmwareInfoSize];
                // Takes bytes 4 through 29, the fixed block that follows the opcode.
                Array.ConstrainedCopy(deviceResponseData, 4, firmwareData, 0, FirmwareInfoSize);

                var rawExtractResult = PacketBuilderExtractor.Unpack(FirmwareInfoFormat, firmwareData);
                var info = FetchFirmwareInfo(rawExtractResult);
                var fwData = new FirmwareData(endPointAddres, info.Item1, info.Item2);
                _FirmwareData = fwData;
                _Log.InfoEvent(LogScenarioEvent.BUSINESS_FLOW, "Device IP: {deviceIp} Physical address: {macAdd}Firmware version: {fwVersion}",fwData.DeviceIp,fwData.MacAddress,fwData.FirmwareInfo); 
                _RtlsDiscoveryActor.Tell(fwData);
            }
        }
        
        /// <summary>
        /// The unpacked array holds the 16-, 4- and 6-byte fields in that order. The third field
        /// becomes the physical address, and bytes 2 and 3 of the first field become the version.
        /// </summary>
        private (PhysicalAddress, string) FetchFirmwareInfo(object[] rawFirmwareData)
        {
            var physAdd = new PhysicalAddress((byte[])rawFirmwareData[2]);
            _Log.DebugEvent(LogScenarioEvent.BUSINESS_FLOW,"Physical address : {macAdd}",physAdd);
            var rawBytes = (byte[]) rawFirmwareData[0];
            var fwVersion = new byte[2];
            Array.ConstrainedCopy(rawBytes, 2, fwVersion, 0, 2);
            // For version bytes 0x01 and 0x0A, ToString gives "01-0A", and the replacement turns
            // it into "01 : 0A".
            var s = BitConverter.ToString(fwVersion).Replace("-", " : ", StringComparison.CurrentCultureIgnoreCase);
            _Log.DebugEvent(LogScenarioEvent.BUSINESS_FLOW,"FW version: {fwVersion}",s);
            return (physAdd, s);
        }
    }
}
