/*
 * Sends PROFINET DCP, RPC (IM data) and RCDP request frames through one capture interface and
 * matches the captured replies to those requests. Each send records its XID or sequence number in
 * a min/max window, and replies outside the window are dropped. Accepted replies are dispatched by
 * frame type. During a scan they add devices and report them through the device callback; during
 * bulk operations they go to the operation unit mapped to their XID or sequence number, which also
 * refreshes that session's timestamp. A timer checks for idle sessions and closes the capture
 * after more than 3 s without activity. It then reports the Layer 2 devices collected, unless a
 * continuous operation is running.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using PacketDotNet;
using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Discovery.Packets;
using Ixvalia.Pni.Discovery.PacketHandlers;
using Ixvalia.Pni.Discovery.Utils;
using Ixvalia.Pni.Logger;
using ByteArraySegment = PacketDotNet.Utils.ByteArraySegment;
using SharpPcap;

namespace Ixvalia.Pni.Discovery
{
    /// <summary>
    /// This class handles sent and received packets.
    /// </summary>
    internal class PacketManager : IDisposable
    {
        #region Private Fields 

        /// <summary>
        /// Static, so it is shared by every manager; CreateInstance overwrites it on each call,
        /// even when it returns an existing instance.
        /// </summary>
        private static ILoggerService _Logger;
        /// <summary>
        /// Event logger scoped to this class, an empty session and the Discovery scenario; it can
        /// be null, which is why every use goes through the null-conditional operator.
        /// </summary>
        private static EventLogger _Log;

        /// <summary>
        /// The capture interface this manager opens, filters and closes; it is also this manager's
        /// key in _InternalPacketManagers.
        /// </summary>
        private readonly IScanInterface _ScanInterface;
        /// <summary>
        /// Holds the operation units created by DoOperations; NotifyStatus removes finished units
        /// from it and TerminateConnection asks it to retry or notify idle sessions.
        /// </summary>
        private IBulkManager _BulkManager;
        /// <summary>
        /// Created anew by StartCapture each time a connection opens, and disposed by TimerCallback
        /// once TerminateConnection succeeds.
        /// </summary>
        private System.Threading.Timer _Timer;
        /// <summary>
        /// Set after a successful termination so that timer callbacks already queued do nothing;
        /// InitializeConnection clears it again.
        /// </summary>
        private bool _IsTimerDisposed;

        /// <summary>
        /// RCDP devices keyed by MAC. A new empty dictionary replaces it at every RCDP scan; scan
        /// responses fill it, and so do list-based RCDP sends.
        /// </summary>
        private Dictionary<PhysicalAddress, IRcdpDevice> _RcdpDevices;
        /// <summary>
        /// Every DCP XID sent since the last ResetXid, with its send time; replies are filtered
        /// against the min/max fields, not against this list.
        /// </summary>
        private List<(uint, DateTime)> _DcpXid;
        /// <summary>
        /// XIDs are unsigned and zero means unset, so ResetXid clearing the first and minimum XID
        /// lets the next send restart the window.
        /// </summary>
        private uint _FirstXid;
        private uint _MinXid;
        private uint _MaxXid;
        /// <summary>
        /// RCDP counterpart of the XID fields, kept by UpdateRcdpSeqNumber and checked in
        /// ReadIeee8023Packet.
        /// </summary>
        private List<(ushort, DateTime)> _RcdpSeqNumber;
        private ushort _FirstRcdpSeqNumber;
        private ushort _MinRcdpSeqNumber;
        private ushort _MaxRcdpSeqNumber;
        /// <summary>
        /// RPC counterpart of the XID fields, kept by UpdateRpcSeqNumber and checked in
        /// ReadUdpPacket.
        /// </summary>
        private List<(uint, DateTime)> _RpcSeqNumber;
        private uint _FirstRpcSeqNumber;
        private uint _MinRpcSeqNumber;
        private uint _MaxRpcSeqNumber;
        /// <summary>
        /// Wraps the scan-level callback; TerminateConnection uses it to report the end of a Layer
        /// 2 scan together with the devices found.
        /// </summary>
        private ScanData _ScanData;
        /// <summary>
        /// Wraps the per-device callback; it is invoked under _ScannedDevicesLock, and only once
        /// per newly found device.
        /// </summary>
        private ScanDeviceData _ScanDeviceData;
        /// <summary>
        /// Controls the repeating loop in DoDcpOperationAsync; it is replaced only when missing or
        /// already cancelled, so a running loop keeps its token.
        /// </summary>
        private CancellationTokenSource _CancellationTokenSource;
        /// <summary>
        /// Guards the device dictionaries, the window resets, the idle clock and the timer's
        /// terminate check.
        /// </summary>
        private readonly object _ScannedDevicesLock = new object();
        /// <summary>
        /// Set by CheckAndProcessImData to the device an EPM lookup request is sent to.
        /// </summary>
        private IDcpDevice _CurrentDcpDevice;
        /// <summary>
        /// Guards the three XID/sequence-number-to-unit maps.
        /// </summary>
        private readonly object _MapperLock = new object();
        /// <summary>
        /// DCP devices keyed by MAC, found by Identify replies outside bulk mode. Every DCP Get All
        /// scan clears it, and RPC, Get, Set and bulk Identify replies are only accepted from
        /// devices in it.
        /// </summary>
        private Dictionary<PhysicalAddress, IDcpDevice> _DcpDevices;
        /// <summary>
        /// Rebuilt on each termination from the DCP and RCDP devices found, then passed to the scan
        /// callback.
        /// </summary>
        private List<IDiscoveryDevice> _AllL2Devices;
        /// <summary>
        /// While true, TimerCallback never terminates the connection, so capture stays open for
        /// repeated sends.
        /// </summary>
        private bool _IsContinuousOperation;
        /// <summary>
        /// Selects how replies are handled: false means scan or single DCP mode, where Identify
        /// replies add devices; true means replies are routed to operation units.
        /// </summary>
        private bool _IsBulkOperation;
        /// <summary>
        /// The same unit can appear under several XIDs. RefreshOperationUnitMapper removes every
        /// entry that points to a unit.
        /// </summary>
        private Dictionary<uint, DcpOperationUnit> _DcpXidOperationUnitMapper;
        private Dictionary<uint, ImDataOperationUnit> _ImDataSeqNumberOperationUnitMapper;
        /// <summary>
        /// Keyed by the sequence number followed by the device MAC as text, so equal sequence
        /// numbers from different devices map to different units.
        /// </summary>
        private Dictionary<string, RcdpOperatingUnit> _RcdpSeqNumberOperationUnitMapper;
        /// <summary>
        /// Operation identifier mapped to the time of its last activity. While it is non-empty, the
        /// global idle check is skipped and termination waits for these sessions.
        /// </summary>
        private ConcurrentDictionary<string, DateTime> _CurrentOperationSessions;
        /// <summary>
        /// Resolves the result delegate for an operation identifier; Dispose sets it to null, so
        /// NotifyStatus reads it through the null-conditional operator.
        /// </summary>
        private ResponseMapper _ResponseMapper;
        /// <summary>
        /// Serialises NotifyStatus so that two completions of the same session cannot both see a
        /// count of one and remove units twice.
        /// </summary>
        private readonly object _NotifyLock = new object();

        #endregion Private Fields 

        /// <summary>
        /// Gets the max retry limit for  polling.
        /// </summary>
        /// <value>
        /// The max retry limit.
        /// </value>
        public uint MaxRetryLimit { get; } = 1;
        /// <summary>
        /// Starts true because no adapter is open yet; InitializeConnection clears it and
        /// TerminateConnection sets it, and DoDcpOperationAsync waits for it to become true.
        /// </summary>
        private bool _AlreadyTerminated = true;
        /// <summary>
        /// Activity time used for the 3 s idle check when no session is active; ReadPacket only
        /// ever moves it forward.
        /// </summary>
        private DateTime _LatestUpdateTime = DateTime.Now;
        /// <summary>
        /// Guards the XID and sequence-number lists and their min/first/max values during sends.
        /// </summary>
        private readonly object _XidSeqNoLock = new object();
        /// <summary>
        /// Set when a Layer 3 scan starts while bulk sessions are active; TerminateConnection then
        /// declines to close once, clears it and refreshes the clock.
        /// </summary>
        private bool _RcdpDevicesScanPending = false;

        /// <summary>
        /// Prevents a default instance of the <see cref="PacketManager"/> class from being created.
        /// </summary>
        /// <param name="scanInterface">The scan interface.</param>
        /// <param name="scanDataCallback">The scan data callback.</param>
        /// <param name="scanDeviceDataCallback">The scan device data callback.</param>
        private PacketManager(IScanInterface scanInterface, Action<ScanStatus, object, string> scanDataCallback,
            Action<OverallStatus, IDiscoveryDevice, string> scanDeviceDataCallback)
        {
            // Only CreateInstance calls this constructor; every collection starts empty, so
            // lookups before the first scan find nothing instead of hitting null.
            _ScanInterface = scanInterface;
            _DcpXid = new List<(uint, DateTime)>();
            _RcdpSeqNumber = new List<(ushort, DateTime)>();
            _RpcSeqNumber = new List<(uint, DateTime)>();

            _BulkManager = new BulkManager();
            _RcdpDevices = new Dictionary<PhysicalAddress, IRcdpDevice>();
            _DcpDevices = new Dictionary<PhysicalAddress, IDcpDevice>();
            // Both callbacks are wrapped here once; later calls to CreateInstance for the same
            // interface do not replace them.
            _ScanData = new ScanData(scanDataCallback);
            _ScanDeviceData = new ScanDeviceData(scanDeviceDataCallback);
            _DcpXidOperationUnitMapper = new Dictionary<uint, DcpOperationUnit>();
            _ImDataSeqNumberOperationUnitMapper = new Dictionary<uint, ImDataOperationUnit>();
            _RcdpSeqNumberOperationUnitMapper = new Dictionary<string, RcdpOperatingUnit>();
            _CurrentOperationSessions = new ConcurrentDictionary<string, DateTime>();
            _ResponseMapper = new ResponseMapper();
        }

        /// <summary>
        /// Gets the scan interface.
        /// </summary>
        /// <value>
        /// The scan interface.
        /// </value>
        public IScanInterface ScanInterface => _ScanInterface;

        /// <summary>
        /// Gets the logger.
        /// </summary>
        /// <value>
        /// The logger.
        /// </value>
        public ILoggerService Logger => _Logger;

        /// <summary>
        /// Becomes null after Dispose.
        /// </summary>
        public ResponseMapper ResponseMapper
        {
            get => _ResponseMapper;
        }

        /// <summary>
        /// Creates the instance of <see cref="PacketManager"/> class.
        /// </summary>
        /// <param name="scanInterface">The scan interface.</param>
        /// <param name="scanDataCallback">The scan data callback.</param>
        /// <param name="scanDeviceDataCallback">The scan device data callback.</param>
        /// <returns></returns>
        public static PacketManager CreateInstance(IScanInterface scanInterface,
            Action<ScanStatus, object, string> scanDataCallback,
            Action<OverallStatus, IDiscoveryDevice, string> scanDeviceDataCallback)
        {
            // The logger is refreshed on every call, before the registry lookup.
            _Logger = LoggerUtils.Logger;
            _Log = _Logger?.EventLogger?.ForClass<PacketManager>()?.ForSession(string.Empty)
                ?.ForScenario(LogScenario.Discovery);
            // One manager per scan interface: a second call with the same interface returns the
            // existing manager, and the callbacks passed in are ignored.
            if (_InternalPacketManagers.ContainsKey(scanInterface)) return _InternalPacketManagers[scanInterface];
            _InternalPacketManagers.Add(scanInterface,
                new PacketManager(scanInterface, scanDataCallback, scanDeviceDataCallback));

            return _InternalPacketManagers[scanInterface];
        }

        /// <summary>
        /// Performs the DCP operation.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="subCommand">The sub command.</param>
        /// <param name="dcpDevice">The DCP device.</param>
        public async Task DoDcpOperationAsync(DcpControlCommand command, DcpControlSubCommand subCommand,
            IDcpDevice dcpDevice = null)
        {
            // Not bulk, so Identify replies during this operation add devices and Get or Set
            // replies are only logged.
            _IsBulkOperation = false;
            // A FactoryResetReset Set is never sent; it only stops the repeating loop of an
            // earlier call.
            var requiredStop = command == DcpControlCommand.DCPSet &&
                               subCommand == DcpControlSubCommand.FactoryResetReset;
            // A running loop keeps its source, so the stop request below cancels the token that
            // loop is checking.
            if (!requiredStop && (_CancellationTokenSource == null || _CancellationTokenSource.IsCancellationRequested))
                _CancellationTokenSource = new CancellationTokenSource();
            var token = _CancellationTokenSource.Token;
            if (requiredStop)
            {
                // The loop sees the cancellation at its next check, which comes at most one 3 s
                // sleep later.
                _CancellationTokenSource.Cancel();
                _IsContinuousOperation = false;
                return;
            }

            // Blocks the calling thread, polling every 200 ms, until the previous connection has
            // been terminated, so a new capture is not opened over a live one.
            while (!_AlreadyTerminated)
            {
                Thread.Sleep(200);
            }
            // A communication factory reset is repeated every 3 s until it is stopped; every other
            // DCP command is sent once. Set after the wait: while set, the timer never closes the capture.
            _IsContinuousOperation = command == DcpControlCommand.DCPSet &&
                                     subCommand == DcpControlSubCommand.FactoryResetCommunication;

            // Restarts the XID window so that only replies to the sends made from here on are
            // accepted.
            ResetXid();
            // Opens the adapter with a Layer 2 filter, starts capture and starts the idle timer;
            // the result is not checked.
            InitializeConnection(new ScanProfile(new ScanParameters(IxvaliaProtocolType.Layer2, null)));
            // If the token is already cancelled when Task.Run is called, the task starts cancelled
            // and the await throws OperationCanceledException.
            await Task.Run(() =>
            {
                if (!_IsContinuousOperation)
                {
                    // The overload is async void, so it is not awaited: the frame is built, its
                    // XID recorded and the unit mapped before the first await, and the send then
                    // finishes in the background.
                    DoSingleOperationAsync(command, subCommand, dcpDevice,
                        new DcpOperationUnit(dcpDevice, ControlOperations.None, this, string.Empty));
                }
                else
                {
                    // Each pass builds a new frame and a new DcpOperationUnit, so every repeat
                    // gets a fresh XID and mapper entry.
                    while (true)
                    {
                        if (token.IsCancellationRequested)
                            break;
                        DoSingleOperationAsync(command, subCommand, dcpDevice,
                            new DcpOperationUnit(dcpDevice, ControlOperations.None, this, string.Empty));
                        Thread.Sleep(3000);
                    }
                }
            }, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Starts scan operation.
        /// </summary>
        /// <param name="scanProfile">The scan profile.</param>
        /// <returns>
        /// true if the scan operation could be started; otherwise false.
        /// </returns>
        public bool StartScanOperation(IScanProfile scanProfile)
        {
            // Refreshing the clock under the same lock the timer takes prevents the timer from
            // closing the capture between these steps.
            lock (_ScannedDevicesLock)
            {
                UpdateClock();
                // When a Layer 3 scan starts while bulk sessions are running, the pending flag
                // makes TerminateConnection wait one more idle period for the RCDP replies.
                if (scanProfile.ScanParameters.ScanProfileEnum.HasFlagFast(IxvaliaProtocolType.Layer3) &&
                    !_CurrentOperationSessions.IsEmpty)
                {
                    _RcdpDevicesScanPending = true;
                }
            }

            _IsBulkOperation = false;
            // Returns false, and sends nothing, if the adapter cannot be opened.
            if (!InitializeConnection(scanProfile))
            {
                return false;
            }

            if (scanProfile.ScanParameters.ScanProfileEnum.HasFlagFast(IxvaliaProtocolType.Layer2))
            {
                // Wait blocks until the request has been built, recorded and handed to the async
                // send; the reply handling continues on capture threads.
                System.Threading.Tasks.Task.Run(() =>
                {
                    ResetXid();
                    ResetRpcSequenceNumbers();
                    // Get All also replaces _DcpDevices, so every scan starts with an empty device
                    // list.
                    DoSingleOperationAsync(DcpControlCommand.DCPGet, DcpControlSubCommand.All, null, null);
                }).Wait();
            }

            if (scanProfile.ScanParameters.ScanProfileEnum.HasFlagFast(IxvaliaProtocolType.Layer3))
            {
                // Loops until NotifyStatus or TerminateConnection has removed every session,
                // logging on each pass.
                while (!_CurrentOperationSessions.IsEmpty)
                {
                    _Log?.DebugEvent(LogScenarioEvent.Discovery, "Waiting for Layer2 operations to complete before starting Scan!");
                }

                // The RCDP scan resets its window and clears _RcdpDevices; each first scan
                // response from a MAC then triggers an SNMP Get to that device.
                System.Threading.Tasks.Task.Run(() =>
                {
                    ResetRcdpSequenceNumbers();
                    DoSingleOperationAsync(RcdpControlCommand.Get, RcdpControlSubCommand.Scan, null, null);
                }).Wait();
            }

            // True means the requests were queued; the devices found are reported later through
            // the callbacks.
            return true;
        }

        /// <summary>
        /// Sets the scan interface filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        public void SetScanInterfaceFilter(string filter)
        {
            _ScanInterface.SetFilter(filter);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// A call with false does nothing, because this class holds no unmanaged state of its own.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            // The manager stays registered in _InternalPacketManagers, so CreateInstance can still
            // return it after this.
            _CancellationTokenSource?.Dispose();
            _Timer?.Dispose();
            // The send and reply paths dereference these maps without null checks, so no request
            // may be sent and no reply processed after Dispose.
            _DcpXidOperationUnitMapper = null;
            _ImDataSeqNumberOperationUnitMapper = null;
            _RcdpSeqNumberOperationUnitMapper = null;
            _ResponseMapper = null;
        }

        /// <summary>
        /// Does DCP and IM data operations for the devices received.
        /// </summary>
        /// <param name="devices">The devices.</param>
        /// <param name="operationsIdentifier">The operations identifier.</param>
        public void DoOperations(List<Tuple<IDiscoveryDevice,
                ControlOperations>> devices, string operationsIdentifier)
        {
            // A StopLadFlash request on any device cancels the whole session through BulkManager
            // and returns without sending anything.
            var stopLedFlash = devices.Any(x => x.Item2.HasFlagFast(ControlOperations.StopLadFlash));
            // A LadFlash request on any device keeps the connection open until a later stop clears
            // this flag.
            _IsContinuousOperation = devices.Any(x => x.Item2.HasFlagFast(ControlOperations.LadFlash));
            // From here on, replies are routed to operation units instead of adding devices.
            _IsBulkOperation = true;
            if (stopLedFlash)
            {
                _Log?.DebugEvent(LogScenarioEvent.Discovery, "Stop flash led called");
                _BulkManager.CancelOperation(operationsIdentifier);
                _IsContinuousOperation = false;
                return;
            }

            // Done under the same lock as the timer's terminate check, so the connection cannot
            // close between the state check and the filter change.
            lock (_ScannedDevicesLock)
            {
                UpdateClock();
                var scanProfile = GetScanProfile(devices);
                if (_AlreadyTerminated)
                {
                    // A closed adapter is reopened with the filter for the union of the devices'
                    // protocols.
                    InitializeConnection(scanProfile);
                }
                else
                {
                    // An open adapter keeps capturing; its current filter is extended with the
                    // protocols this request needs.
                    var networkFilter = ScanInterface.CaptureDevice.Filter;
                    var filter = DiscoveryServiceUtils.BuildNetworkFilter(scanProfile, networkFilter);
                    this.ScanInterface.SetFilter(filter);
                }
            }

            // Units are created, then the session is registered, then units execute; replies only
            // refresh sessions already in the dictionary, so registering after Execute could leave
            // early replies unrecorded.
            _BulkManager.CreateOperationUnits(devices, this, operationsIdentifier);
            _CurrentOperationSessions.TryAdd(operationsIdentifier, DateTime.Now);
            _BulkManager.Execute();
        }


        /// <summary>
        /// Does a single DCP operation to the given device.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="subCommand">The sub command.</param>
        /// <param name="dcpDevice">The DCP device.</param>
        /// <param name="operationUnit">The operation unit.</param>
        internal async void DoSingleOperationAsync(DcpControlCommand command, DcpControlSubCommand subCommand,
            IDcpDevice dcpDevice, DcpOperationUnit operationUnit)
        {
            // A DCP Get All marks a new scan, so the devices of the previous scan are discarded.
            if (command == DcpControlCommand.DCPGet && subCommand == DcpControlSubCommand.All)
            {
                lock (_ScannedDevicesLock)
                {
                    _DcpDevices = null;
                    _DcpDevices = new Dictionary<PhysicalAddress, IDcpDevice>();
                }
            }

            // The identify before a bulk unit's Sets looks for the device by the name the scan found, not the one to set.
            if (command == DcpControlCommand.IdentifyRequest && subCommand == DcpControlSubCommand.TemporarilyForOnce
                && _DcpDevices.TryGetValue(dcpDevice.MacAddress, out var scannedDevice))
                dcpDevice = scannedDevice;

            // CreatePacket can return null or a frame without a DCP builder two payload levels
            // down; in either case nothing is recorded or sent.
            var packet =
                DiscoveryServiceUtils.CreatePacket(_ScanInterface, command, subCommand, dcpDevice);
            if (!(packet?.PayloadPacket?.PayloadPacket is PnDcpPacketBuilder dcpPacketBuilder))
                return;
            // Replies carry this XID back; it is used both for the window check and for finding
            // the operation unit.
            var xid = dcpPacketBuilder.Xid;
            var now = DateTime.Now;
            // Recorded before sending so the window already includes this XID when the reply
            // arrives.
            UpdateXid(xid, now);
            lock (_MapperLock)
            {
                // Dictionary.Add throws on a duplicate key, so a unit must not be mapped under an
                // XID that is still mapped.
                if (operationUnit != null) _DcpXidOperationUnitMapper.Add(xid, operationUnit);
            }

            _Log?.DebugEvent(LogScenarioEvent.Discovery, "Packet sending for configuration {Command}-{SubCommand} of {Device}", command, subCommand,
                dcpDevice?.MacAddress);
            await DiscoveryServiceUtils.SendPacketAsync(_ScanInterface, packet).ConfigureAwait(false);
        }

        /// <summary>
        /// Does a single DCP operation to the given device.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="device">The DCP device.</param>
        /// <param name="operationUnit">The operation unit.</param>
        /// <param name="parameters">The Parameters.</param>
        internal async void DoSingleOperationAsync(ImControlCommand command, IDcpDevice device,
            ImDataOperationUnit operationUnit, params object[] parameters)
        {
            // The RPC builder is expected three payload levels down; any other frame is neither
            // recorded nor sent.
            var packet = DiscoveryServiceUtils.CreatePacket(_ScanInterface, command, device, parameters);

            if (!(packet?.PayloadPacket?.PayloadPacket?.PayloadPacket is RpcPacketBuilder imPacketBuilder))
                return;
            var sequenceNumber = imPacketBuilder.SequenceNumber;
            var now = DateTime.Now;
            // Widens the RPC window that ReadUdpPacket checks replies against.
            UpdateRpcSeqNumber(sequenceNumber, now);
            lock (_MapperLock)
            {
                // Replies are looked up by RPC sequence number in ReadUdpPacket; Add throws if
                // that number is already mapped.
                if (operationUnit != null) _ImDataSeqNumberOperationUnitMapper.Add(sequenceNumber, operationUnit);
            }

            _Log?.DebugEvent(LogScenarioEvent.Discovery, "Dcp Packet sending for {Command} of {Device}", command, device?.MacAddress);
            await DiscoveryServiceUtils.SendPacketAsync(_ScanInterface, packet).ConfigureAwait(false);
        }

        /// <summary>
        /// Does a single DCP operation to the given device.
        /// </summary>
        /// <param name="subCommands">The sub commands.</param>
        /// <param name="dcpDevice">The DCP device.</param>
        /// <param name="operationUnit">The operation unit.</param>
        internal async void DoSingleOperationAsync(List<DcpControlSubCommand> subCommands, IDcpDevice dcpDevice,
            DcpOperationUnit operationUnit)
        {
            // Requests several DCP blocks in one Get; unlike the Get All overload, this one leaves
            // _DcpDevices unchanged.
            var packet = DiscoveryServiceUtils.CreatePacket(_ScanInterface, DcpControlCommand.Get,
                subCommands,
                dcpDevice);
            if (!(packet?.PayloadPacket?.PayloadPacket is PnDcpPacketBuilder dcpPacketBuilder))
                return;
            var xid = dcpPacketBuilder.Xid;
            var now = DateTime.Now;
            UpdateXid(xid, now);
            lock (_MapperLock)
            {
                // Replies are found again by XID in ProcessProfinetGetPacket, which runs the unit
                // while holding both locks.
                if (operationUnit != null) _DcpXidOperationUnitMapper.Add(xid, operationUnit);
            }

            _Log?.InfoEvent(LogScenarioEvent.Discovery, "Dcp Packet sending for {Command} of {Device}", DcpControlCommand.Get, dcpDevice?.MacAddress);
            await DiscoveryServiceUtils.SendPacketAsync(_ScanInterface, packet).ConfigureAwait(false);
        }

        /// <summary>
        /// Does the single operation asynchronous.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="subCommand">The sub command.</param>
        /// <param name="rcdpDevice">The RCDP device.</param>
        /// <param name="operationUnit">The operation unit.</param>
        internal async void DoSingleOperationAsync(RcdpControlCommand command, RcdpControlSubCommand subCommand,
            IRcdpDevice rcdpDevice, RcdpOperatingUnit operationUnit)
        {
            // An RCDP scan discards the devices of the previous one before the request is sent.
            if (command == RcdpControlCommand.Get && subCommand == RcdpControlSubCommand.Scan)
            {
                lock (_ScannedDevicesLock)
                {
                    _RcdpDevices = null;
                    _RcdpDevices = new Dictionary<PhysicalAddress, IRcdpDevice>();
                }
            }

            // Unlike the DCP overloads, the packet and its payload are dereferenced directly, so
            // CreatePacket must return a frame with an RCDP builder two levels down.
            var packet =
                DiscoveryServiceUtils.CreatePacket(_ScanInterface, command, subCommand, rcdpDevice);

            if (!(packet.PayloadPacket.PayloadPacket is RcdpV3PacketBuilder rcdpPacketBuilder))
                return;
            var seqNumber = rcdpPacketBuilder.SequenceNumber;
            var now = DateTime.Now;
            // Widens the RCDP window that ReadIeee8023Packet checks replies against.
            UpdateRcdpSeqNumber(seqNumber, now);
            lock (_MapperLock)
            {
                // TryAdd keeps the first unit for a key. The key is the sequence number followed
                // by the MAC text, for example sequence 7 gives "7" plus that MAC, and it needs a
                // non-null device whenever a unit is given.
                if (operationUnit != null)
                    _RcdpSeqNumberOperationUnitMapper.TryAdd(string.Concat(seqNumber, rcdpDevice.MacAddress),
                        operationUnit);
            }

            _Log?.DebugEvent(LogScenarioEvent.Discovery, "Rcdp Packet sending for {Command}-{SubCommand} of {Device}", command, subCommand,
                rcdpDevice?.MacAddress);
            await DiscoveryServiceUtils.SendPacketAsync(_ScanInterface, packet).ConfigureAwait(false);
        }

        /// <summary>
        /// Does the single operation asynchronous.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="subCommand">The sub command.</param>
        /// <param name="rcdpDevice">The RCDP device.</param>
        /// <param name="operationUnit">The operation unit.</param>
        internal async void DoSingleOperationAsync(RcdpControlCommand command,
            List<RcdpControlSubCommand> subCommand,
            IRcdpDevice rcdpDevice, RcdpOperatingUnit operationUnit)
        {
            // A Get with a list of subcommands returns without sending; only non-Get commands take
            // this path.
            if (command == RcdpControlCommand.Get)
            {
                return;
            }

            var packet =
                DiscoveryServiceUtils.CreatePacket(_ScanInterface, command, subCommand, rcdpDevice);

            if (!(packet.PayloadPacket.PayloadPacket is RcdpV3PacketBuilder rcdpPacketBuilder))
                return;
            // Registering the device means its configuration replies pass the known-device check
            // in ReadIeee8023Packet, even if no scan found it.
            lock (_ScannedDevicesLock)
            {
                _RcdpDevices[rcdpDevice.MacAddress] = rcdpDevice;
            }
            var seqNumber = rcdpPacketBuilder.SequenceNumber;
            _Log?.VerboseEvent(LogScenarioEvent.Discovery, "Rcdp SeqNum : " + seqNumber.ToString());
            var now = DateTime.Now;
            // Recorded after the device is registered and before sending, so the reply falls
            // inside the window.
            UpdateRcdpSeqNumber(seqNumber, now);
            lock (_MapperLock)
            {
                if (operationUnit != null)
                    _RcdpSeqNumberOperationUnitMapper.TryAdd(string.Concat(seqNumber, rcdpDevice.MacAddress),
                        operationUnit);
            }

            _Log?.DebugEvent(LogScenarioEvent.Discovery, "Rcdp Packet sending for {Command} of {Device}", command, rcdpDevice?.MacAddress);
            await DiscoveryServiceUtils.SendPacketAsync(_ScanInterface, packet).ConfigureAwait(false);
        }

        /// <summary>
        /// Notifies the status.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <param name="device">The device.</param>
        /// <param name="description">The description.</param>
        /// <param name="operationsIdentifier">The session identifier.</param>
        internal void NotifyStatus(OverallStatus status, IDiscoveryDevice device, string description, string operationsIdentifier, string channel)
        {
            // Every status is forwarded to the session's delegate first; only OperationCompleted
            // goes on to clean up units and sessions.
            lock (_NotifyLock)
            {
                var resultDelegate = this.ResponseMapper?.ResolveResponseDelegate(operationsIdentifier);
                resultDelegate?.ScanResult?.Invoke(status, device, channel, description);
                if (status.Equals(OverallStatus.OperationCompleted))
                {
                    // All units of the session, to tell whether this device's unit is the last
                    // one.
                    var bagOfOperations =
                        _BulkManager.OperationUnits?.Where(x =>
                            x.OperationsIdentifier.Equals(operationsIdentifier)).ToList();
                    // The units for this device within the session; cleanup goes ahead only when
                    // there is exactly one.
                    var operationUnits = _BulkManager.OperationUnits?.Where(x =>
                                                           x.OperationsIdentifier.Equals(operationsIdentifier) &&
                                                           x.Device.Equals(device))
                                                       .ToList();
                    if (operationUnits?.Count != 1)
                        return;
                    IOperationUnit retryOperation = null;
                    // Other devices remain in the session. A DCP/IM unit is removed once none of
                    // its sub-units is still running; an RCDP unit is only removed when it was a
                    // StopLadFlash request.
                    if (bagOfOperations?.Count > 1)
                    {
                        if (operationUnits[0] is DcpImBaseOperationUnit baseOperationUnit)
                        {
                            retryOperation = baseOperationUnit;
                            if (baseOperationUnit.IsDcpOrImOperationUnitsExecuting())
                                return;
                            _BulkManager.RemoveOperationUnit(retryOperation);
                        }
                        else if (operationUnits[0] is RcdpOperatingUnit rcdpOperatingUnit)
                        {
                            retryOperation = rcdpOperatingUnit;
                            if (rcdpOperatingUnit.Operations == ControlOperations.StopLadFlash)
                                _BulkManager.RemoveOperationUnit(retryOperation);
                        }
                    }
                    else if (bagOfOperations?.Count == 1)
                    {
                        if (operationUnits[0] is DcpImBaseOperationUnit baseOperationUnit)
                        {
                            retryOperation = baseOperationUnit;
                            // Returning here skips the OperationsCompleted report too; it comes
                            // from a later completion once the sub-units finish.
                            if (baseOperationUnit.IsDcpOrImOperationUnitsExecuting())
                                return;
                            _BulkManager.RemoveOperationUnit(retryOperation);
                            if (_CurrentOperationSessions.TryRemove(operationsIdentifier, out DateTime _))
                            {
                                _Log?.DebugEvent(LogScenarioEvent.Discovery, "Removed operationIdentifier {operationIdentifier} from _CurrentOperationSessions", operationsIdentifier?.ToString());
                            }
                        }
                        else if (operationUnits[0] is RcdpOperatingUnit rcdpOperatingUnit)
                        {
                            retryOperation = rcdpOperatingUnit;
                            if (rcdpOperatingUnit.Operations == ControlOperations.StopLadFlash)
                            {
                                _BulkManager.RemoveOperationUnit(retryOperation);
                                if (_CurrentOperationSessions.TryRemove(operationsIdentifier, out DateTime _))
                                {
                                    _Log?.DebugEvent(LogScenarioEvent.Discovery, "Removed operationIdentifier {operationIdentifier} from _CurrentOperationSessions", operationsIdentifier?.ToString());
                                }
                            }
                        }

                        // Also raised when an RCDP unit stays in the session because it was not a
                        // StopLadFlash request.
                        resultDelegate?.ScanResult?.Invoke(OverallStatus.OperationsCompleted, null, operationsIdentifier, string.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the operation unit mapper.
        /// </summary>
        /// <param name="operationUnit">The operation unit.</param>
        internal void RefreshOperationUnitMapper(IOperationUnit operationUnit)
        {
            // The last unit of a device to finish completes that device's bulk unit.
            if (_BulkManager.OperationUnits?.OfType<DcpImBaseOperationUnit>().FirstOrDefault(x => x.Contains(operationUnit)) is { } baseOperationUnit &&
                !baseOperationUnit.IsDcpOrImOperationUnitsExecuting())
                NotifyStatus(OverallStatus.OperationCompleted, baseOperationUnit.Device, string.Empty, baseOperationUnit.OperationsIdentifier, string.Empty);

            // Entries are compared by reference, and every XID or sequence number pointing at the
            // unit is removed, so late replies to any of its sends find no unit.
            lock (_MapperLock)
            {
                // Each branch returns, so a unit is only removed from the map of its own type.
                if (operationUnit is DcpOperationUnit dcpOperationUnit)
                {
                    var keysToRemove = _DcpXidOperationUnitMapper.Where(kvp => kvp.Value == dcpOperationUnit)
                        .Select(kvp => kvp.Key).ToArray();
                    var removed = 0;
                    foreach (var key in keysToRemove)
                    {
                        _DcpXidOperationUnitMapper.Remove(key);
                        removed++;
                    }

                    return;
                }

                // IM data units are matched by RPC sequence number, so only that map is searched.
                if (operationUnit is ImDataOperationUnit imDataOperationUnit)
                {
                    var keysToRemove = _ImDataSeqNumberOperationUnitMapper
                        .Where(kvp => kvp.Value == imDataOperationUnit)
                        .Select(kvp => kvp.Key).ToArray();
                    var removed = 0;
                    foreach (var key in keysToRemove)
                    {
                        _ImDataSeqNumberOperationUnitMapper.Remove(key);
                        removed++;
                    }

                    return;
                }

                // RCDP keys combine sequence number and MAC, but removal here goes by unit, so the
                // key format does not matter.
                if (operationUnit is RcdpOperatingUnit rcdpOperationUnit)
                {
                    var keysToRemove = _RcdpSeqNumberOperationUnitMapper
                        .Where(kvp => kvp.Value == rcdpOperationUnit)
                        .Select(kvp => kvp.Key).ToArray();
                    var removed = 0;
                    foreach (var key in keysToRemove)
                    {
                        _RcdpSeqNumberOperationUnitMapper.Remove(key);
                        removed++;
                    }
                }
            }
        }

        /// <summary>
        /// Updates the clock.
        /// </summary>
        /// <param name="operationsIdentifier"></param>
        internal void UpdateClock(string operationsIdentifier)
        {
            // The indexer adds the session if it is missing. Both the global clock and the
            // session's timestamp are set to the same time.
            _LatestUpdateTime = _CurrentOperationSessions[operationsIdentifier] = DateTime.Now;
        }

        /// <summary>
        /// Handles the arrival of a captured packet.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PacketCapture"/> instance containing the event data.</param>
        protected virtual void CaptureDeviceOnOnPacketArrival(object sender, PacketCapture e)
        {
            // The frame is taken on the capture thread and parsed on the thread pool, so replies
            // may be processed concurrently and out of order; this is why the shared state is
            // locked.
            var rawCapture = e.GetPacket();
            Task.Run(() =>
            {
                try
                {
                    ReadPacket(rawCapture);
                }
                catch (Exception exception)
                {
                    // Parsing errors are logged here, so a malformed frame does not fault an
                    // unobserved task and capture carries on.
                    _Log?.ErrorEvent(LogScenarioEvent.Discovery, "Error while reading packet with {Exception}", exception);
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Registry behind CreateInstance, keyed by scan interface; entries are never removed here.
        /// </summary>
        private static Dictionary<IScanInterface, PacketManager> _InternalPacketManagers =
            new Dictionary<IScanInterface, PacketManager>();

        /// <summary>
        /// Updates the clock.
        /// </summary>
        internal void UpdateClock()
        {
            // Refreshes the global clock and, when sessions exist, only the one whose key the
            // dictionary enumerates first.
            _LatestUpdateTime = DateTime.Now;
            if (_CurrentOperationSessions.IsEmpty)
                return;
            _CurrentOperationSessions[_CurrentOperationSessions.Keys.FirstOrDefault()] =
                DateTime.Now;
        }

        /// <summary>
        /// Resets the xid.
        /// </summary>
        private void ResetXid()
        {
            lock (_ScannedDevicesLock)
            {
                // A new list replaces the old one, and zeroed first/min values count as unset for
                // the next UpdateXid.
                _DcpXid = new List<(uint, DateTime)>();
                _FirstXid = _MinXid = 0;
            }
        }

        /// <summary>
        /// Resets the rcdp sequence numbers.
        /// </summary>
        private void ResetRcdpSequenceNumbers()
        {
            lock (_ScannedDevicesLock)
            {
                // Zeroing the first and minimum sequence numbers lets the next RCDP send start the
                // window again.
                _RcdpSeqNumber = new List<(ushort, DateTime)>();
                _FirstRcdpSeqNumber = _MinRcdpSeqNumber = 0;
            }
        }

        /// <summary>
        /// Resets the RPC sequence numbers.
        /// </summary>
        private void ResetRpcSequenceNumbers()
        {
            // Replaced outside the lock, unlike the other two resets; only the first and minimum
            // values are reset under it.
            _RpcSeqNumber = new List<(uint, DateTime)>();
            lock (_ScannedDevicesLock)
            {
                _FirstRpcSeqNumber = _MinRpcSeqNumber = 0;
            }
        }
        
        /// <summary>
        /// Gets the scan profile for the devices.
        /// </summary>
        /// <param name="devices">The devices.</param>
        /// <returns></returns>
        private IScanProfile GetScanProfile(List<Tuple<IDiscoveryDevice, ControlOperations>> devices)
        {
            // The profile covers every protocol any device uses. For example, one Layer 2 device
            // and one Layer 3 device give Layer2|Layer3, and an empty list gives None.
            IxvaliaProtocolType protocol = IxvaliaProtocolType.None;
            if (devices.Any(x => x.Item1.IxvaliaProtocol.HasFlagFast(IxvaliaProtocolType.Layer3)))
            {
                protocol |= IxvaliaProtocolType.Layer3;
            }

            if (devices.Any(x => x.Item1.IxvaliaProtocol.HasFlagFast(IxvaliaProtocolType.Layer2)))
            {
                protocol |= IxvaliaProtocolType.Layer2;
            }

            return new ScanProfile(new ScanParameters(protocol, null));
        }

        /// <summary>
        /// Initializes the connection based on scanning profile.
        /// </summary>
        /// <param name="scanProfile">The scan profile.</param>
        /// <returns></returns>
        private bool InitializeConnection(IScanProfile scanProfile)
        {
            _Log?.VerboseEvent(LogScenarioEvent.Discovery, "Initializing connection through selected interface");
            // The filter is built from the profile flags alone, not merged with any existing
            // filter as in DoOperations.
            var adapterOpen = ScanInterface.PromiscuousOpen(100);
            var filter = DiscoveryServiceUtils.BuildNetworkFilter(scanProfile.ScanParameters.ScanProfileEnum);
            // Only a successful open marks the connection live and starts capture and the timer;
            // on failure the flags are left as they were.
            if (adapterOpen)
            {
                SetScanInterfaceFilter(filter);
                _AlreadyTerminated = false;
                _IsTimerDisposed = false;
                StartCapture();
            }

            return adapterOpen;
        }

        /// <summary>
        /// Starts the capture.
        /// </summary>
        private void StartCapture()
        {
            _Log?.VerboseEvent(LogScenarioEvent.Discovery, "Starting capturing packets through selected interface");
            // Unsubscribing first keeps exactly one handler attached when a connection is opened
            // again.
            _ScanInterface.CaptureDevice.OnPacketArrival -=
                CaptureDeviceOnOnPacketArrival;
            _ScanInterface.CaptureDevice.OnPacketArrival +=
                CaptureDeviceOnOnPacketArrival;
            _ScanInterface.StartCapture();
            _Log?.DebugEvent(LogScenarioEvent.Discovery, "Timer started for checking packets receive");
            // The first check comes 3 s after capture starts, then one every 2 s; the interface
            // passed as state is not read by the callback.
            _Timer = new System.Threading.Timer(TimerCallback, ScanInterface, TimeSpan.FromSeconds(3),
                TimeSpan.FromSeconds(2));
        }

        /// <summary>
        /// Terminate Connection.
        /// </summary>
        internal bool TerminateConnection(IList<string> operationIdentifiers)
        {
            _Log?.VerboseEvent(LogScenarioEvent.Discovery, "Initializing Terminating Connection");
            // Repeated calls after closing are harmless and report success.
            if (_AlreadyTerminated)
            {
                return true;
            }

            // Only the sessions the timer found idle are handled here, one by one.
            if (!_CurrentOperationSessions.IsEmpty)
            {
                foreach (var operationIdentifier in operationIdentifiers)
                {
                    // If BulkManager starts a retry for a session, termination stops at once,
                    // leaving that session and any later ones in the list active until the next
                    // timer tick.
                    if (_BulkManager.ProcessRetry(operationIdentifier))
                    {
                        return false;
                    }
                    // With no retry left, the session is notified and removed, which lets the
                    // connection close once all sessions are gone.
                    _BulkManager.Notify(operationIdentifier);
                    _Log?.DebugEvent(LogScenarioEvent.Discovery, "Stopping Operating units forcefully! in terminate");
                    if (_CurrentOperationSessions.TryRemove(operationIdentifier, out DateTime _))
                    {
                        _Log?.DebugEvent(LogScenarioEvent.Discovery, "Removed operationIdentifier {operationIdentifier} from _CurrentOperationSessions", operationIdentifier?.ToString());
                    }
                    _Log?.DebugEvent(LogScenarioEvent.Discovery, "All Operating units operations Completed for {SessionId}", operationIdentifier);
                }
            }

            // The connection stays open while any session remains or an RCDP scan is pending.
            if (!_CurrentOperationSessions.IsEmpty || _RcdpDevicesScanPending)
            {
                // A pending RCDP scan delays closing by one idle period: the clock is refreshed
                // and the flag cleared, so the next check needs another 3 s of silence.
                if (_RcdpDevicesScanPending)
                {
                    UpdateClock();
                    _RcdpDevicesScanPending = false;
                }

                return false;
            }

            // Detached before stopping, so no frame arriving during shutdown reaches the readers.
            _ScanInterface.CaptureDevice.OnPacketArrival -=
                CaptureDeviceOnOnPacketArrival;
            _ScanInterface.StopCapture();
            _ScanInterface.Close();
            _AlreadyTerminated = true;
            _Log?.InfoEvent(LogScenarioEvent.Discovery, "Selected interface adapter closed for receiving packets");
            // DCP devices come first, then RCDP devices; both dictionaries may be null or empty,
            // and the list is reported even when empty.
            _AllL2Devices = new List<IDiscoveryDevice>();
            if (_DcpDevices != null && _DcpDevices.Count > 0)
                _AllL2Devices.AddRange(_DcpDevices.Values);
            if (_RcdpDevices != null && _RcdpDevices.Count > 0)
                _AllL2Devices.AddRange(_RcdpDevices.Values);
            _ScanData.Invoke(ScanStatus.DcpScanEnded, _AllL2Devices, "Layer 2 scanning completed");
            return true;
        }

        /// <summary>
        /// Timers the callback.
        /// </summary>
        private void TimerCallback(object state)
        {
            // Skips work for callbacks queued before the timer was disposed.
            if (!_IsTimerDisposed)
            {
                _Log?.DebugEvent(LogScenarioEvent.Discovery, "Timer callback- checking for any new packets");
                // Holds the lock that StartScanOperation and DoOperations take, so a new operation
                // cannot start halfway through termination.
                lock (_ScannedDevicesLock)
                {
                    if (CheckLatestPacket(out var operationIdentifiers))
                    {
                        // A continuous operation keeps the capture open, and the timer is only
                        // disposed after TerminateConnection reports that it closed the
                        // connection.
                        if (!_IsContinuousOperation && TerminateConnection(operationIdentifiers) == true)
                        {
                            _Timer?.Dispose();
                            _IsTimerDisposed = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks the last latest packet received and time elapsed.
        /// </summary>
        /// <returns></returns>
        private bool CheckLatestPacket(out IList<string> operationIdentifiers)
        {
            // Every session idle for more than 3000 ms is collected for TerminateConnection to
            // retry, notify or remove.
            operationIdentifiers = new List<string>();

            foreach (var operationIdentifier in _CurrentOperationSessions)
            {
                if ((DateTime.Now - operationIdentifier.Value).TotalMilliseconds > 3000)
                {
                    _Log?.DebugEvent(LogScenarioEvent.Discovery, "Timer callback- {SessionId} No new  packets received in last time slice", operationIdentifier);
                    operationIdentifiers.Add(operationIdentifier.Key);
                }
            }

            // With no sessions, only the global clock counts. Example: last activity at t=0 s; the
            // tick at 3 s sees exactly 3000 ms, which is not more, and the tick at 5 s sees 5000
            // ms and returns true with an empty list.
            if (_CurrentOperationSessions.Count == 0)
            {
                if ((DateTime.Now - _LatestUpdateTime).TotalMilliseconds > 3000)
                {
                    _Log?.DebugEvent(LogScenarioEvent.Discovery, "Timer callback- No new  packets received in last time slice");
                    return true;
                }
            }
          

            // True when at least one session is idle, even if others are still active.
            return operationIdentifiers.Count > 0;
        }

        /// <summary>
        /// Checks the and process incase if im data is received.
        /// </summary>
        /// <param name="subCommand">The sub command.</param>
        /// <param name="dcpDevice">The DCP device.</param>
        /// <returns></returns>
        private bool CheckAndProcessImData(DcpControlSubCommand subCommand, IDcpDevice dcpDevice)
        {
            // For an Alias subcommand, an EPM lookup request is sent at once to the RPC port of
            // the given device, encoded little-endian.
            if (subCommand == DcpControlSubCommand.Alias)
            {
                _CurrentDcpDevice = dcpDevice;
                var ethernetPacket = RpcLayerBuilder.BuildEpmLookupRequestPacketBuilder(
                    ScanInterface,
                    _CurrentDcpDevice,
                    RpcLayerBuilder.RpcPort, null, Endianness.LittleEndian);
                _ScanInterface.SendPacket(ethernetPacket);
                return true;
            }

            // An ImData subcommand reports true without sending anything; any other subcommand
            // reports false.
            if (subCommand == DcpControlSubCommand.ImData)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Updates the xid.
        /// </summary>
        /// <param name="xid">The xid.</param>
        /// <param name="now">The now.</param>
        private void UpdateXid(uint xid, DateTime now)
        {
            lock (_XidSeqNoLock)
            {
                // Every XID sent is kept with its time, while the window is kept up to date in the
                // fields below.
                _DcpXid.Add((xid, now));
                // Zero counts as unset. The accepted window is [lowest, highest] of the XIDs sent
                // since the reset, whatever order the senders register them in. For example,
                // sending 100, 101 and 102 accepts replies 100 to 102.
                _MinXid = _MinXid == 0 || xid < _MinXid ? xid : _MinXid;
                // The first XID stays fixed until the next reset, however many sends follow.
                _FirstXid = _FirstXid == 0 ? xid : _FirstXid;
                _MaxXid = xid > _MaxXid ? xid : _MaxXid;
            }
        }

        /// <summary>
        /// Updates the RCDP sequence number.
        /// </summary>
        /// <param name="seqNumber">The sequence number.</param>
        /// <param name="now">The now.</param>
        private void UpdateRcdpSeqNumber(ushort seqNumber, DateTime now)
        {
            lock (_XidSeqNoLock)
            {
                _RcdpSeqNumber.Add((seqNumber, now));
                // Same zero-as-unset rule as the XIDs: sending 5 and then 3 gives a window of 3 to
                // 5.
                _MinRcdpSeqNumber = _MinRcdpSeqNumber == 0 || seqNumber < _MinRcdpSeqNumber ? seqNumber : _MinRcdpSeqNumber;
                _FirstRcdpSeqNumber = _FirstRcdpSeqNumber == 0 ? seqNumber : _FirstRcdpSeqNumber;
                _MaxRcdpSeqNumber = seqNumber > _MaxRcdpSeqNumber ? seqNumber : _MaxRcdpSeqNumber;
            }
        }

        /// <summary>
        /// Updates the RPC sequence number.
        /// </summary>
        /// <param name="seqNumber">The sequence number.</param>
        /// <param name="now">The now.</param>
        private void UpdateRpcSeqNumber(uint seqNumber, DateTime now)
        {
            lock (_XidSeqNoLock)
            {
                _RpcSeqNumber.Add((seqNumber, now));
                // Same rule for RPC sequence numbers, which ReadUdpPacket checks against this
                // window.
                _MinRpcSeqNumber = _MinRpcSeqNumber == 0 || seqNumber < _MinRpcSeqNumber ? seqNumber : _MinRpcSeqNumber;
                _FirstRpcSeqNumber = _FirstRpcSeqNumber == 0 ? seqNumber : _FirstRpcSeqNumber;
                _MaxRpcSeqNumber = seqNumber > _MaxRpcSeqNumber ? seqNumber : _MaxRpcSeqNumber;
            }
        }

        /// <summary>
        /// Reads the captured packets.
        /// </summary>
        /// <param name="rawCapture">The captured packet.</param>
        private void ReadPacket(RawCapture rawCapture)
        {
            // Frames that do not parse as Ethernet are ignored.
            var captureEthernetPacket =
                Packet.ParsePacket(LinkLayers.Ethernet, rawCapture
                    .Data) as EthernetPacket;
            if (captureEthernetPacket == null)
            {
                _Log?.VerboseEvent(LogScenarioEvent.Discovery, "Ignoring Packet which is other than Ethernet");
                return;
            }

            // The capture also sees this host's own requests; they are dropped here so they are
            // not read as replies.
            if (captureEthernetPacket.SourceHardwareAddress.Equals(_ScanInterface.PhysicalAddress))
            {
                _Log?.VerboseEvent(LogScenarioEvent.Discovery, "Ignoring packet as it has this system's source address-{SourceHwAddress}",
                    captureEthernetPacket.SourceHardwareAddress);
                return;
            }

            _Log?.DebugEvent(LogScenarioEvent.Discovery, "Received ethernet packet of type: {Type}", captureEthernetPacket.Type);
            var operationPerformed = false;
            // IPv4 frames carry RPC replies over UDP, VLAN-tagged and PROFINET frames carry DCP,
            // and everything else is re-read as an IEEE 802.3 frame that may carry RCDP.
            switch (captureEthernetPacket.Type)
            {
                case EthernetType.IPv4:
                    operationPerformed = ReadUdpPacket(captureEthernetPacket);
                    break;
                case EthernetType.VLanTaggedFrame:
                    operationPerformed = ReadVLanTaggedPacket(captureEthernetPacket);
                    break;
                default:
                    if (captureEthernetPacket.Type == EthernetType.Profinet)
                    {
                        operationPerformed = ReadProfinetPacket(captureEthernetPacket);
                    }
                    else
                    {
                        operationPerformed = ReadIeee8023Packet(rawCapture);
                    }
                    break;
            }
            // Only a reply that was handled counts as activity; keeping the later of the two times
            // stops threads that finish out of order from moving the clock back.
            if (operationPerformed)
            {
                lock (_ScannedDevicesLock)
                {
                    var now = DateTime.Now;
                    _LatestUpdateTime = _LatestUpdateTime > now ? _LatestUpdateTime : now;
                }
            }
        }

        /// <summary>
        /// Only VLAN frames carrying a DCP reply inside a PROFINET payload are processed; anything
        /// else returns false.
        /// </summary>
        private bool ReadVLanTaggedPacket(EthernetPacket ethernetPacket)
        {
            if (ethernetPacket.HasPayloadPacket)
            {
                _Log?.DebugEvent(LogScenarioEvent.Discovery, "Reading received VLAN Tagged packet from {SourceHwAddress}",
                    ethernetPacket.SourceHardwareAddress);
                VLanTaggedPacket vLanTaggedPacket = null;
                // Payload data is used when present; otherwise the parsed payload packet's bytes
                // are re-read as the VLAN header.
                if (ethernetPacket.HasPayloadData)
                {
                    vLanTaggedPacket = new VLanTaggedPacket(new ByteArraySegment(ethernetPacket.PayloadData));
                }
                else if (ethernetPacket.HasPayloadPacket)
                {
                    vLanTaggedPacket = new VLanTaggedPacket(
                        new ByteArraySegment(ethernetPacket.PayloadPacket.Bytes));
                }

                if (vLanTaggedPacket?.PayloadPacket is ProfinetPacket profinetPacket &&
                    profinetPacket.PayloadPacket is PnDcpPacket dcpPacket)
                {
                    // Same rule as untagged PROFINET: the XID must lie inside the current window
                    // and the service type must not be Null.
                    if (dcpPacket.Xid < _MinXid || dcpPacket.Xid > _MaxXid ||
                        dcpPacket.ServiceType == DcpServiceType.Null)
                    {
                        _Log?.DebugEvent(LogScenarioEvent.Discovery, "Ignoring received VLAN Tagged packet from {SourceHwAddress} as Xid is not in required range", ethernetPacket.SourceHardwareAddress);
                        return false;
                    }

                    return ProcessProfinetPacket(ethernetPacket, dcpPacket);
                }
            }

            return false;
        }

        /// <summary>
        /// Reads the UDP packet received.
        /// </summary>
        /// <param name="ethernetPacket">The ethernet packet.</param>
        private bool ReadUdpPacket(EthernetPacket ethernetPacket)
        {
            // Only UDP datagrams to the RPC port are read as RPC replies.
            if (ethernetPacket.PayloadPacket is IPv4Packet ipV4Packet &&
                ipV4Packet.PayloadPacket is UdpPacket udpPacket && udpPacket.DestinationPort == RpcLayerBuilder.RpcPort)
            {
                var rpcPacket = new RpcPacket(new ByteArraySegment(udpPacket.PayloadData));
                // RPC replies outside the window of recently sent sequence numbers are rejected.
                if (rpcPacket.SequenceNum < _MinRpcSeqNumber || rpcPacket.SequenceNum > _MaxRpcSeqNumber)
                {
                    _Log?.WarningEvent(LogScenarioEvent.Discovery, "Ignoring received UDP packet from {SourceHwAddress} as Sequence number is not in required range", ethernetPacket.SourceHardwareAddress);
                    return false;
                }

                IDcpDevice dcpDevice = null;
                lock (_ScannedDevicesLock)
                {
                    // RPC replies are accepted only from devices found by the last DCP scan.
                    if (_DcpDevices.ContainsKey(ethernetPacket.SourceHardwareAddress))
                    {
                        dcpDevice = _DcpDevices[ethernetPacket.SourceHardwareAddress];
                    }
                }

                if (dcpDevice == null)
                {
                    _Log?.WarningEvent(LogScenarioEvent.Discovery, "Ignoring received UDP packet from {SourceHwAddress} as packet is not from any intended devices", ethernetPacket.SourceHardwareAddress);
                    return false;
                }

                _Log?.DebugEvent(LogScenarioEvent.Discovery, "Reading received UDP packet from {SourceHwAddress}", ethernetPacket.SourceHardwareAddress);
                // Outside bulk mode, the reply is not processed further but still counts as
                // activity for the idle clock.
                if (this._IsBulkOperation)
                {
                    ImDataOperationUnit operationUnit;
                    lock (_MapperLock)
                    {
                        if (_ImDataSeqNumberOperationUnitMapper.TryGetValue(rpcPacket.SequenceNum,
                            out operationUnit))
                        {
                            if (_CurrentOperationSessions.ContainsKey(operationUnit.OperationsIdentifier))
                            {
                                _CurrentOperationSessions[operationUnit.OperationsIdentifier] = DateTime.Now;
                            }
                        }
                    }

                    // The unit runs outside _MapperLock; a reply whose sequence number maps to no
                    // unit is accepted without action.
                    operationUnit?.Execute(rpcPacket);
                }

                return true;
            }

            _Log?.VerboseEvent(LogScenarioEvent.Discovery, "Ignoring UDP packet as it is not UDP packet or invalid udp destination port");
            return false;
        }

        /// <summary>
        /// Reads the IEEE802.3 packet.
        /// </summary>
        /// <param name="rawCapture">The raw captured packet.</param>
        /// <returns></returns>
        private bool ReadIeee8023Packet(RawCapture rawCapture)
        {
            // Re-parses the raw bytes as an 802.3 frame, because these frames are not read as
            // Ethernet II.
            var captureEthernetPacket = new Ieee8023EthernetPacket(new ByteArraySegment(rawCapture.Data));
            // Only LLC frames whose source and destination SAPs both equal the value checked here
            // can carry RCDP.
            if (!(captureEthernetPacket.PayloadPacket is LlcPacket llcPacket) || llcPacket.Ssap != 0xAA ||
                llcPacket.Dsap != 0xAA)
            {
                _Log?.VerboseEvent(LogScenarioEvent.Discovery, "Not an LLC packet, or invalid SSAP or DSAP");
                return false;
            }

            if (!(llcPacket.PayloadPacket is RcdpV3Packet rcdpPacket))
            {
                _Log?.WarningEvent(LogScenarioEvent.Discovery, "Not an RCDPV3 packet");
                return false;
            }

            // RCDP replies outside the window of recently sent sequence numbers are dropped.
            if (rcdpPacket.SequenceNumber < _MinRcdpSeqNumber || rcdpPacket.SequenceNumber > _MaxRcdpSeqNumber)
            {
                _Log?.WarningEvent(LogScenarioEvent.Discovery, "Invalid Rcdp packet sequence number");
                return false;
            }
            _Log?.DebugEvent(LogScenarioEvent.Discovery, "Reading received RCDP packet from {SourceHwAddress}", captureEthernetPacket.SourceHwAddress);
            // Must run before OperationCode, IpAddress or SubnetMask are read.
            rcdpPacket.ParsePacketData();

            // The first scan response from a MAC adds the device and triggers an SNMP Get to it;
            // repeated responses from the same MAC are only counted as activity.
            if (rcdpPacket.OperationCode == RcdpOperationCode.ScanResponse)
            {
                lock (_ScannedDevicesLock)
                {
                    var rcdpDevice = new RcdpDevice(captureEthernetPacket.SourceHwAddress,
                        rcdpPacket.SequenceNumber);
                    if (!_RcdpDevices.ContainsKey(rcdpDevice.MacAddress))
                    {
                        _RcdpDevices.Add(rcdpDevice.MacAddress, rcdpDevice);
                        SendRcdpSnmpPacket(rcdpDevice);
                    }
                }

                return true;
            }

            // Configuration replies are only routed while a bulk session is active and the sender
            // is a known RCDP device.
            if (rcdpPacket.OperationCode == RcdpOperationCode.IpConfigurationResponse &&
                !_CurrentOperationSessions.IsEmpty && _RcdpDevices.ContainsKey(captureEthernetPacket.SourceHwAddress))
            {
                RcdpOperatingUnit operationUnit;
                lock (_MapperLock)
                {
                    if (_RcdpSeqNumberOperationUnitMapper.TryGetValue(
                            string.Concat(rcdpPacket.SequenceNumber,
                                captureEthernetPacket.SourceHwAddress), out operationUnit))
                    {
                        if (_CurrentOperationSessions.ContainsKey(operationUnit.OperationsIdentifier))
                        {
                            _CurrentOperationSessions[operationUnit.OperationsIdentifier] = DateTime.Now;
                        }
                    }
                }

                // No return follows, so control falls through to the SNMP check; since the
                // operation code differs there, the method ends by returning false.
                operationUnit?.Execute(rcdpPacket);
            }

            // An SNMP reply either completes an operation or fills in the scanned device's
            // details.
            if (rcdpPacket.OperationCode == RcdpOperationCode.SnmpResponse)
            {
                IRcdpDevice rcdpDevice = null;
                if (_RcdpDevices.ContainsKey(captureEthernetPacket.SourceHwAddress))
                {
                    rcdpDevice = _RcdpDevices[captureEthernetPacket.SourceHwAddress];
                }

                // SNMP replies from devices that were not scanned or registered are ignored.
                if (rcdpDevice == null)
                {
                    return false;
                }

                // Zero address and zero mask are routed to the operation unit mapped to this
                // sequence number and MAC instead of being stored as device data.
                if (rcdpPacket.IpAddress.Equals(IPAddress.Any) &&
                    rcdpPacket.SubnetMask.Equals(IPAddress.Any))
                {
                    RcdpOperatingUnit operationUnit;
                    lock (_MapperLock)
                    {
                        if (_RcdpSeqNumberOperationUnitMapper.TryGetValue(
                                string.Concat(rcdpPacket.SequenceNumber,
                                    captureEthernetPacket.SourceHwAddress), out operationUnit))
                        {
                            if (_CurrentOperationSessions.ContainsKey(operationUnit.OperationsIdentifier))
                            {
                                _CurrentOperationSessions[operationUnit.OperationsIdentifier] = DateTime.Now;
                            }
                        }
                    }

                    operationUnit?.Execute(rcdpPacket);
                }
                else
                {
                    // The device is updated in place, but it is only reported once it has an
                    // address other than zero.
                    rcdpDevice.UpdateRcdpDeviceInformation(rcdpPacket);
                    if (rcdpDevice.IpAddress.Equals(IPAddress.Any))
                    {
                        return false;
                    }

                    lock (_ScannedDevicesLock)
                    {
                        _ScanDeviceData.Invoke(OverallStatus.Sucess, rcdpDevice,
                            String.Empty);
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the PROFINET packet.
        /// </summary>
        /// <param name="ethernetPacket">The ethernet packet.</param>
        private bool ReadProfinetPacket(EthernetPacket ethernetPacket)
        {
            // The Ethernet payload is parsed as a PROFINET frame; only DCP payloads are handled.
            var profinetPacket = new ProfinetPacket(new ByteArraySegment(ethernetPacket.PayloadData));
            if (profinetPacket.PayloadPacket is PnDcpPacket dcpPacket)
            {
                // Replies whose XID falls outside the window of recent sends, or whose service
                // type is Null, are rejected.
                if (dcpPacket.Xid < _MinXid || dcpPacket.Xid > _MaxXid ||
                    dcpPacket.ServiceType == DcpServiceType.Null)
                {
                    _Log?.WarningEvent(LogScenarioEvent.Discovery, "Ignoring received Profinet packet from {SourceHwAddress} as XID is not in required range", ethernetPacket.SourceHardwareAddress);
                    return false;
                }

                _Log?.DebugEvent(LogScenarioEvent.Discovery, "Reading received Profinet packet from {SourceHwAddress}", ethernetPacket.SourceHardwareAddress);
                return ProcessProfinetPacket(ethernetPacket, dcpPacket);
            }

            return false;
        }

        /// <summary>
        /// Processes the profinet packet.
        /// </summary>
        /// <param name="ethernetPacket">The ethernet packet.</param>
        /// <param name="pnDcpPacket">The PROFINET DCP packet.</param>
        private bool ProcessProfinetPacket(EthernetPacket ethernetPacket, PnDcpPacket pnDcpPacket)
        {
            // Identify and Set replies, and any other service ID, count as handled; a Get reply
            // counts only if its sender is a known device.
            if (pnDcpPacket.ServiceId == DcpServiceId.Identify)
            {
                ProcessProfinetIdentifyPacket(ethernetPacket, pnDcpPacket);
            }
            else if (pnDcpPacket.ServiceId == DcpServiceId.Get)
            {
                return ProcessProfinetGetPacket(ethernetPacket, pnDcpPacket);
            }
            else if (pnDcpPacket.ServiceId == DcpServiceId.Set)
            {
                ProcessProfinetSetPacket(ethernetPacket, pnDcpPacket);
            }

            return true;
        }

        private bool ProcessProfinetGetPacket(EthernetPacket ethernetPacket, PnDcpPacket pnDcpPacket)
        {
            IDcpDevice dcpDevice = null;
            lock (_ScannedDevicesLock)
            {
                // Get replies are only accepted from devices found by the last DCP scan.
                if (_DcpDevices.ContainsKey(ethernetPacket.SourceHardwareAddress))
                {
                    dcpDevice = _DcpDevices[ethernetPacket.SourceHardwareAddress];
                }
            }

            if (dcpDevice == null)
            {
                return false;
            }

            // Outside bulk mode, a Get reply is only logged.
            if (!_IsBulkOperation)
            {
                _Log?.DebugEvent(LogScenarioEvent.Discovery, "Processing Profinet Get Packet response from {SourceHwAddress}", ethernetPacket.SourceHardwareAddress);
            }
            else
            {
                // Here the unit executes while both locks are held, unlike the UDP and RCDP paths,
                // which release _MapperLock first.
                lock (_ScannedDevicesLock)
                {
                    lock (_MapperLock)
                    {
                        if (_DcpXidOperationUnitMapper.TryGetValue(pnDcpPacket.Xid,
                            out var operationUnit))
                        {
                            if (_CurrentOperationSessions.ContainsKey(operationUnit.OperationsIdentifier))
                            {
                                _CurrentOperationSessions[operationUnit.OperationsIdentifier] = DateTime.Now;
                            }
                        }
                        else
                        {
                            // An unmapped XID is only logged; the reply still counts as handled.
                            _Log?.DebugEvent(LogScenarioEvent.Discovery, "Xid Missed: {pnDcpPacket}", pnDcpPacket.Xid);
                        }

                        operationUnit?.Execute(pnDcpPacket);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Processes the profinet response packet for configuration.
        /// </summary>
        /// <param name="ethernetPacket">The ethernet packet.</param>
        /// <param name="pnDcpPacket">The PROFINET DCP packet.</param>
        private void ProcessProfinetSetPacket(EthernetPacket ethernetPacket, PnDcpPacket pnDcpPacket)
        {
            IDcpDevice dcpDevice = null;
            lock (_ScannedDevicesLock)
            {
                // Set replies from unknown senders return without action, yet
                // ProcessProfinetPacket still reports them as handled.
                if (_DcpDevices.ContainsKey(ethernetPacket.SourceHardwareAddress))
                {
                    dcpDevice = _DcpDevices[ethernetPacket.SourceHardwareAddress];
                }
            }

            if (dcpDevice == null)
            {
                return;
            }

            // Only bulk operations route Set replies; in single DCP operations they are just
            // logged.
            if (_IsBulkOperation)
            {
                lock (_ScannedDevicesLock)
                {
                    lock (_MapperLock)
                    {
                        if (_DcpXidOperationUnitMapper.TryGetValue(pnDcpPacket.Xid,
                            out var operationUnit))
                        {
                            if (_CurrentOperationSessions.ContainsKey(operationUnit.OperationsIdentifier))
                            {
                                _CurrentOperationSessions[operationUnit.OperationsIdentifier] = DateTime.Now;
                            }
                        }
                        else
                        {
                            _Log?.WarningEvent(LogScenarioEvent.Discovery, "Xid Missed: {pnDcpPacket}", pnDcpPacket.Xid);
                        }

                        // Null when the XID is not mapped, in which case nothing is executed.
                        operationUnit?.Execute(pnDcpPacket);
                    }
                }
            }

            _Log?.DebugEvent(LogScenarioEvent.Discovery, "Processing Profinet Set Packet response from {SourceHwAddress}", ethernetPacket.SourceHardwareAddress);
        }

        /// <summary>
        /// Processes the profinet response packet for identification.
        /// </summary>
        /// <param name="ethernetPacket">The ethernet packet.</param>
        /// <param name="pnDcpPacket">The PROFINET DCP packet.</param>
        private void ProcessProfinetIdentifyPacket(EthernetPacket ethernetPacket, PnDcpPacket pnDcpPacket)
        {
            // Builds a device from the reply's addresses and DCP blocks before deciding whether to
            // keep it.
            var device = CapturePacketReader.GetDcpDeviceFromEthernetPacket(ethernetPacket, pnDcpPacket);
            // During a scan, a device seen for the first time is added and reported once;
            // duplicate replies are ignored.
            if (!_IsBulkOperation)
            {
                lock (_ScannedDevicesLock)
                {
                    if (!_DcpDevices.ContainsKey(device.MacAddress))
                    {
                        _DcpDevices.Add(device.MacAddress, device);
                        _ScanDeviceData.Invoke(OverallStatus.Sucess, device,
                            String.Empty);
                    }
                }
            }
            else
            {
                // In bulk mode, Identify replies are routed only for devices the scan already
                // found; the freshly built device is not stored.
                lock (_ScannedDevicesLock)
                {
                    var dcpDevice =
                        _DcpDevices.ContainsKey(device.MacAddress) ? _DcpDevices[device.MacAddress] : null;
                    if (dcpDevice != null)
                    {
                        DcpOperationUnit operationUnit = null;
                        lock (_MapperLock)
                        {
                            if (_DcpXidOperationUnitMapper.TryGetValue(pnDcpPacket.Xid, out operationUnit))
                            {
                                if (_CurrentOperationSessions.ContainsKey(operationUnit.OperationsIdentifier))
                                {
                                    _CurrentOperationSessions[operationUnit.OperationsIdentifier] = DateTime.Now;
                                }
                            }
                            else
                            {
                                _Log?.WarningEvent(LogScenarioEvent.Discovery, "Xid Missed: {pnDcpPacket} while checking for {Device}",
                                    pnDcpPacket.Xid, dcpDevice.MacAddress);
                            }
                        }

                        // Runs while _ScannedDevicesLock is held, after _MapperLock has been
                        // released.
                        operationUnit?.Execute(pnDcpPacket);
                    }
                }

                _Log?.DebugEvent(LogScenarioEvent.Discovery, "Processing Profinet Identify Packet response from {SourceHwAddress}", ethernetPacket?.SourceHardwareAddress);
            }
        }

        /// <summary>
        /// Sends the RCDP SNMP packet.
        /// </summary>
        /// <param name="rcdpDevice">The RCDP device.</param>
        private async void SendRcdpSnmpPacket(IRcdpDevice rcdpDevice)
        {
            // Queued on the thread pool so the caller, which holds _ScannedDevicesLock, returns
            // without waiting. No unit is mapped, so the reply is handled by the SnmpResponse
            // branch as device data.
            await Task.Run(() => { DoSingleOperationAsync(RcdpControlCommand.Get, RcdpControlSubCommand.Snmp, rcdpDevice, null); }).ConfigureAwait(false);
        }
    }
}
