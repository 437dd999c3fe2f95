/*
 * An actor that coordinates a scan of several interfaces and assembles a device record for each
 * responding IP address. A (service actor, interface list) message creates one communicator, one
 * setup builder and one firmware builder per interface, and tells each builder the communicator.
 * FirmwareData and SetupRecordData messages are merged per device IP into a dictionary that holds
 * a state flag set for each device. When a device's flags add up to DiscoveryComplete, its device
 * object goes to the service actor. RtlsDiscoveryState messages count down the pending builders;
 * once that count reaches zero and the accumulated flags equal DiscoveryComplete, every
 * communicator is told to close, the service actor is notified and the state resets.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using Akka.Actor;
using Siemens.Rtls.Interfaces;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Logger;

namespace Siemens.Rtls.Discovery
{
    public class RtlsDiscoveryActor : ReceiveActor
    {
        /// <summary>
        /// Set from each scan message; it receives the finished devices and the final scan state.
        /// </summary>
        private IActorRef _RtlsServiceActor;

        internal IActorRef _DeviceCommunicatorActor;

        internal IActorRef _SetupBuilderActor;

        /// <summary>
        /// Keyed by device IP, so setup data and firmware data for the same device meet in one
        /// entry, whichever arrives first.
        /// </summary>
        private Dictionary<IPAddress, (RtlsDiscoveryState, RtlsDeviceData)> _DiscoveredRtlsDevices;
        
        /// <summary>
        /// Static, so every instance of this actor shares it; it grows by one each time a new
        /// device IP gets an entry.
        /// </summary>
        internal static int discoveredDevicesCount;

        internal RtlsDiscoveryState _DiscoveryState;

        /// <summary>
        /// The communicators of all scanned interfaces, and the builders that have not yet reported
        /// the end of their reply window.
        /// </summary>
        private List<IActorRef> _DeviceCommunicatorActors = new List<IActorRef>();
        /// <summary>
        /// Goes up by two for each interface, one per builder, and down by one for each state
        /// report.
        /// </summary>
        private int _PendingBuilders;

        private EventLogger _Log;

        /// <summary>
        /// These lists are passed to the builders so that a device answering on more than one
        /// interface is parsed only once.
        /// </summary>
        private IList<IPAddress> _SetupDataReceivedForDevices;
        private IList<IPAddress> _FirmwareDataReceivedForDevices;

        internal IActorRef _FirmwareBuilderActor;

        public RtlsDiscoveryActor(EventLogger log)
        {
            _Log = log;
            _DiscoveryState = RtlsDiscoveryState.Undefined;
            _FirmwareDataReceivedForDevices = new List<IPAddress>();
            _SetupDataReceivedForDevices = new List<IPAddress>();
            _DiscoveredRtlsDevices = new Dictionary<IPAddress, (RtlsDiscoveryState, RtlsDeviceData)>();
            Receive<(IActorRef, IList<UnicastIPAddressInformation>)>(scanData =>
            {
                // Each interface gets its own communicator and builders. The field references point
                // to the last interface's actors; the list keeps every communicator.
                foreach (var address in scanData.Item2)
                {
                    _Log.InfoEvent(LogScenarioEvent.User1, "Inside the rtls device discovery, received scan request on the network {netIP}, in the subnet {subnet}",address.Address, address.IPv4Mask); 
                    _RtlsServiceActor = scanData.Item1;
                    // A null name lets Akka generate a unique child name, so creating several
                    // children in the loop cannot clash.
                    _DeviceCommunicatorActor = Context.ActorOf(Props.Create(() => new DeviceCommunicatorActor(address.Address, address.IPv4Mask, _Log)),null);
                    _SetupBuilderActor = Context.ActorOf(Props.Create(()=>new SetupBuilderActor(_SetupDataReceivedForDevices,_Log)),null);
                    // Handing the communicator to a builder is what makes that builder send its
                    // query.
                    _SetupBuilderActor.Tell(_DeviceCommunicatorActor);
                    _FirmwareBuilderActor = Context.ActorOf(Props.Create(()=>new FirmwareDataBuilderActor(Self, _FirmwareDataReceivedForDevices,_Log)),null);
                    _FirmwareBuilderActor.Tell(_DeviceCommunicatorActor);
                    _DeviceCommunicatorActors.Add(_DeviceCommunicatorActor);
                    _PendingBuilders += 2;
                    // Blocks the actor thread for 100 ms before the next interface's actors are
                    // created.
                    Thread.Sleep(100);
                }
            });
            Receive<FirmwareData>(fwData =>
            {
                if (!_DiscoveredRtlsDevices.ContainsKey(fwData.DeviceIp))
                {
                    discoveredDevicesCount++;
                    _Log.InfoEvent(LogScenarioEvent.User1, "Creating a new device within the fw data block :",fwData.DeviceIp);
                    var rtlsData = new RtlsDeviceData
                    {
                        MacAddress = fwData.MacAddress,
                        DeviceIpAddress = fwData.DeviceIp,
                        FirmwareVersion = fwData.FirmwareInfo,
                    };
                    
                    // A new entry carries only the firmware flag, so nothing is sent to the
                    // service actor until setup data arrives.
                    _DiscoveredRtlsDevices.Add(fwData.DeviceIp, (RtlsDiscoveryState.FirmwareDetailsAvailable, rtlsData));
                }
                else
                {
                    _Log.InfoEvent(LogScenarioEvent.User1,"Already have setup data for this device, updating the firmware info");
                    // The tuple comes out as a copy, so the updated flag takes effect only through
                    // the write-back below.
                    var (req, deviceData) = _DiscoveredRtlsDevices[fwData.DeviceIp];
                    deviceData.MacAddress = fwData.MacAddress;
                    deviceData.FirmwareVersion = fwData.FirmwareInfo;
                    req |= RtlsDiscoveryState.FirmwareDetailsAvailable;
                    _DiscoveredRtlsDevices[fwData.DeviceIp] = (req, deviceData);

                    // The device is published exactly when this update completes its flag set.
                    if (req==RtlsDiscoveryState.DiscoveryComplete)
                    {
                        _RtlsServiceActor?.Tell(deviceData.GetRtlsDevice());
                    }
                }
            });
            Receive<SetupRecordData>(setupData =>
            {
                if (!_DiscoveredRtlsDevices.ContainsKey(setupData.DeviceIpAddress))
                {
                    discoveredDevicesCount++;
                    _Log.InfoEvent(LogScenarioEvent.User1,"Creating a new device within the setup data block : {deviceIp}", setupData.DeviceIpAddress);
                    var rtlsData = new RtlsDeviceData
                    {
                        DeviceIpAddress = setupData.DeviceIpAddress,
                        SubnetMaskDepth = setupData.SubnetMaskDepth,
                        GatewayIpAddress = setupData.GatewayIpAddress,
                        LocatingManagerIpAddress = setupData.LocatingManagerIpAddress,
                        OwnPort = setupData.OwnPort,
                        EnableDhcp = setupData.IsDhcpEnabled
                    };
                    var state = RtlsDiscoveryState.SetupDetailsAvailable;
                    _Log.InfoEvent(LogScenarioEvent.User1, "The state within the if block in setupdata: {setupData}", setupData);
                    _DiscoveredRtlsDevices.Add(setupData.DeviceIpAddress,
                        (state, rtlsData));
                }
                else
                {
                    _Log.InfoEvent(LogScenarioEvent.User1,"Already have firmware data for this device, updating the setup info");
                    // The same copy rule applies: the flag change at Item1 is stored only by the
                    // assignment back into the dictionary.
                    var firmwareData = _DiscoveredRtlsDevices[setupData.DeviceIpAddress];
                    firmwareData.Item2.DeviceIpAddress = setupData.DeviceIpAddress;
                    firmwareData.Item2.SubnetMaskDepth = setupData.SubnetMaskDepth;
                    firmwareData.Item2.GatewayIpAddress = setupData.GatewayIpAddress;
                    firmwareData.Item2.LocatingManagerIpAddress = setupData.LocatingManagerIpAddress;
                    firmwareData.Item2.OwnPort = setupData.OwnPort;
                    firmwareData.Item2.EnableDhcp = setupData.IsDhcpEnabled;
                    firmwareData.Item1 |= RtlsDiscoveryState.SetupDetailsAvailable;
                    _DiscoveredRtlsDevices[setupData.DeviceIpAddress] = firmwareData;
                    _Log.InfoEvent(LogScenarioEvent.User1,"The state within the else block in setupdata : {deviceState}", firmwareData.Item1);
                    // For example, firmware data arrives first (FirmwareDetailsAvailable) and then
                    // this setup data adds SetupDetailsAvailable; if the combined value equals
                    // DiscoveryComplete, the device is published here.
                    if (firmwareData.Item1==RtlsDiscoveryState.DiscoveryComplete)
                    {
                        _RtlsServiceActor?.Tell(firmwareData.Item2.GetRtlsDevice());
                    }
                }
                    
            });
            // Builders report when their reply window ends. The scan counts as finished only when
            // every builder of every interface has reported.
            Receive<RtlsDiscoveryState>(receivedState =>
            {
                // Every state message decrements the count, whatever flags it carries.
                _PendingBuilders--;

                if (receivedState.HasFlag(RtlsDiscoveryState.SetupDetailsAvailable))
                {
                    _DiscoveryState |= RtlsDiscoveryState.SetupDetailsAvailable;
                }

                if (receivedState.HasFlag(RtlsDiscoveryState.FirmwareDetailsAvailable))
                {
                    _DiscoveryState |= RtlsDiscoveryState.FirmwareDetailsAvailable;
                }

                // With two interfaces the count starts at 4, so the scan ends only on the fourth
                // report, and only if both detail flags have been seen by then.
                if (_PendingBuilders <= 0 && _DiscoveryState.Equals(RtlsDiscoveryState.DiscoveryComplete))
                {
                    _Log.InfoEvent(LogScenarioEvent.User1,"Rtls discovery/scan complete!");
                    // On this state each communicator closes its UDP client; the list is then
                    // cleared so a later scan starts empty.
                    _DeviceCommunicatorActors.ForEach(communicator => communicator.Tell(_DiscoveryState));
                    _DeviceCommunicatorActors.Clear();
                    _RtlsServiceActor?.Tell(_DiscoveryState);
                    // Resetting lets the next scan build up its flags from Undefined again.
                    _DiscoveryState = RtlsDiscoveryState.Undefined;
                }
                _Log.InfoEvent(LogScenarioEvent.User1, "receive state {receivedState} and discovery state are {discoveryState}", receivedState, _DiscoveryState);
            });
        }
    }
}
