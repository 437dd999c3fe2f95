/*
 * Discovers industrial network devices over a chosen adapter. It pairs .NET network interfaces
 * with pcap capture devices, then runs layer-2 (DCP/RCDP), RTLS and ICMP scans in turn as the scan
 * profile's flags ask. The flags _IsNetworkInitialized and _IsPcapInstalled are guarded by the
 * static _InterfacesLock. PopulateScanInterfaces sets them from a background task, while StartScan
 * and IsDriverInstalled poll them until pairing ends. Device results from the packet manager and
 * the ICMP and RTLS managers all come back through ScanDeviceDataCallback. It forwards them to the
 * caller's delegate and records their MAC/IP pairs in the ICMP manager.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Discovery.Packets;
using SharpPcap;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.Discovery.Utils;
using Ixvalia.Pni.Rtls.Interfaces;
using Serilog;
using Serilog.Events;
using Serilog.Sinks.SystemConsole.Themes;

namespace Ixvalia.Pni.Discovery
{
    public class NetworkDiscovery : INetworkDiscovery, IDisposable
    {
        /// <summary>
        /// Set true when pcap's device list could be read; the background pairing task sets it
        /// false if it hits a PcapException.
        /// </summary>
        private bool _IsPcapInstalled;
        /// <summary>
        /// Rebuilt by each PopulateScanInterfaces pass before initialization ends; holds only up,
        /// non-loopback adapters with a usable IP address.
        /// </summary>
        private IList<IScanInterface> _ScanInterfaces;
        /// <summary>
        /// Turns true once the background pairing task ends, whether it succeeded or failed, so
        /// that the wait loops can stop.
        /// </summary>
        private bool _IsNetworkInitialized;
        private CaptureDeviceList _CaptureDeviceList;
        /// <summary>
        /// Delegate of the latest StartScan; every device result and status from all scan kinds
        /// goes to it.
        /// </summary>
        private IScanResultDelegate _ScanResultDelegate;
        private IScanResultDelegate _BulkConfigurationResultDelegate;
        private IScanResultDelegate _ImReadResultDelegate;
        private IScanProfile _ScanProfile;
        private IcmpScanManager _IcmpScanManager;
        /// <summary>
        /// Written by ScanDataCallback on the packet manager's thread and polled by StartScan's
        /// wait loop.
        /// </summary>
        private bool _IsL2ScanCompleted;
        private ILoggerService _Logger;
        private EventLogger _Log;
        private RtlsScanManager _RtlsScanManager;
        /// <summary>
        /// Static, so every instance in the process shares the same flag lock and waiters.
        /// </summary>
        private static readonly object _InterfacesLock = new object();

        /// <summary>
        /// Either branch assigns the static LoggerUtils.Logger, so the most recently built instance
        /// decides the logger for all code using it.
        /// </summary>
        public NetworkDiscovery(IIOService ioService, IRtlsConfigService rtlsConfigService, ILoggerService logger)
        {
            if (logger == null)
            {
                // Logs go into a Logs folder one level above the directory of the executing
                // assembly.
                var basePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\..";
                // File output rolls daily and keeps 30 files; the console gets a shorter template.
                LoggerUtils.Logger = new LoggerService(new LoggerConfiguration()
                    .MinimumLevel.Information()
                    .WriteTo.File(basePath + "\\Logs\\IxvaliaPniNetworkLog-.txt", LogEventLevel.Information,
                        ":{Timestamp:dd-MMM-yyyy HH:mm:ss.fff}\t[{Level:u3}]\t{SessionIdentifier}\t{Scenario}\t{ScenarioEvent}\t{Message:lj}\t{ClassName}\t{MethodName}\n",
                        rollingInterval: RollingInterval.Day, retainedFileCountLimit: 30)
                    .WriteTo.Console(
                        outputTemplate: "{Timestamp:HH:mm:ss.fff}  [{Level:u3}]  {SessionIdentifier}  {Scenario:lj}  {ScenarioEvent:lj} {Message}\n",
                        theme: AnsiConsoleTheme.Code)
                    .CreateLogger());
                _Logger = LoggerUtils.Logger;
                _Log = _Logger.EventLogger;
                _Log = _Log?.ForClass<NetworkDiscovery>().ForSession(string.Empty).ForScenario(LogScenario.Scan);
            }
            else
            {
                LoggerUtils.Logger = logger;
                _Logger = LoggerUtils.Logger;
                _Log = _Logger.EventLogger;
                _Log = _Log?.ForClass<NetworkDiscovery>().ForSession(string.Empty).ForScenario(LogScenario.Scan);
            }

            // Both managers report devices through the same ScanDeviceDataCallback, so their
            // results reach the same delegate as layer-2 results.
            _IcmpScanManager = new IcmpScanManager(ioService, ScanDeviceDataCallback, IcmpScanStatus);
            _RtlsScanManager = new RtlsScanManager(rtlsConfigService, ScanDeviceDataCallback, RtlsScanStatus);
        }

        /// <summary>
        /// Waits only while pcap is marked installed; if it was never detected, this returns false
        /// at once without waiting for adapters.
        /// </summary>
        public bool IsDriverInstalled()
        {
            lock (_InterfacesLock)
            {
                while (!_IsNetworkInitialized && _IsPcapInstalled)
                {
                    _Log?.VerboseEvent(LogScenarioEvent.Icmp,
                        "Pcap Check, Waiting for Network adapters to be intialized");
                    // Monitor.Wait releases the lock so the pairing task can set the flags, then
                    // wakes after at most one second to recheck them.
                    Monitor.Wait(_InterfacesLock, 1000);
                }

                if (!_IsPcapInstalled)
                {
                    _Log?.DebugEvent(LogScenarioEvent.Icmp, "Pcap Not installed");
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// The first call does the real check; later calls return the cached true unless forceCheck
        /// is set.
        /// </summary>
        public bool IsPcapInstalled(bool forceCheck = false)
        {
            lock (_InterfacesLock)
            {
                if (_IsPcapInstalled && !forceCheck)
                    return true;

                try
                {
                    // Reading CaptureDeviceList.Instance throws if the capture driver cannot be
                    // loaded, which the catch turns into false.
                    _CaptureDeviceList = CaptureDeviceList.Instance; // trying to access Online device List
                    _IsPcapInstalled = true;
                    // Runs synchronously only up to its first await, so _ScanInterfaces is filled
                    // before the check below while pcap pairing continues in the background.
                    PopulateScanInterfaces();

                    // An empty capture list counts as not installed only if .NET did report usable
                    // adapters; with zero adapters this still returns true.
                    if (_CaptureDeviceList == null || _CaptureDeviceList.Count.Equals(0))
                    {
                        if (_ScanInterfaces?.Count > 0)
                        {
                            _Log?.ErrorEvent(LogScenarioEvent.Icmp,"Pcap Not Installed");
                            _IsPcapInstalled = false;
                            return false;
                        }
                    }

                    return true;
                }
                catch (Exception exception)
                {
                    _Log?.ErrorEvent(LogScenarioEvent.Exception,"with Error: {Error}",exception);
                    _Logger?.Error(exception.StackTrace);
                    _IsPcapInstalled = false;
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns null once initialization has finished without pcap; before initialization it
        /// starts a pass and returns the adapter list, whose pcap pairing may still be running.
        /// </summary>
        public IList<IScanInterface> GetScanInterfaces()
        {
            lock (_InterfacesLock)
            {
                if (_IsNetworkInitialized && !_IsPcapInstalled)
                {
                    _Log?.ErrorEvent(LogScenarioEvent.Icmp,"Could not get scan interfaces as PCap not installed");
                    return null;
                }

                if (!_IsNetworkInitialized)
                {
                    PopulateScanInterfaces();
                    return _ScanInterfaces;
                }
            }

            // Reached only when initialization is done and pcap is installed; the list is returned
            // outside the lock.
            return _ScanInterfaces;
        }

        /// <summary>
        /// Cancels only the ICMP part of a scan.
        /// </summary>
        public void StopScan()
        {
            _IcmpScanManager.CancelIcmpScan();
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                if (_IcmpScanManager != null)
                    _IcmpScanManager.Dispose();
        }

        /// <summary>
        /// Blocks the calling thread until adapters are initialized and, for layer-2 profiles,
        /// until the DCP scan ends; true only if the layer-2 scan started.
        /// </summary>
        public bool StartScan(string operationsIdentifier, IScanInterface scanInterface, IScanProfile scanProfile,
            IScanResultDelegate scanResultDelegate)
        {
            bool ret = false;
            lock (_InterfacesLock)
            {
                // There is no overall timeout; this loops until the pairing task sets the flag.
                while (!_IsNetworkInitialized)
                {
                    Monitor.Wait(_InterfacesLock, 1000);
                }
            }

            var profileLog = _Log?.ForScenario(LogScenario.Profile);
            // Stored in fields, so a second concurrent StartScan would redirect callbacks meant
            // for the first.
            _ScanProfile = scanProfile;
            _ScanResultDelegate = scanResultDelegate;
            _IsL2ScanCompleted = false;
            // Clears the MAC/IP pairs gathered by the previous scan before new results arrive.
            _IcmpScanManager.ResetScannedDevicesList();

            if (_ScanProfile.ScanParameters.ScanProfileEnum.HasFlagFast(IxvaliaProtocolType.Rcdp) ||
                _ScanProfile.ScanParameters.ScanProfileEnum.HasFlagFast(IxvaliaProtocolType.Dcp))
            {
                profileLog?.InfoEvent(LogScenarioEvent.L2Start);
                var packetManager = PacketManager.CreateInstance(scanInterface,
                    ScanDataCallback, ScanDeviceDataCallback);
                _ScanResultDelegate.ScanStatus?.Invoke(ScanStatus.DcpScanStarted, string.Empty, string.Empty);
                // If the scan does not start, the completion flag is forced true so that the loop
                // below does not spin forever.
                ret = packetManager.StartScanOperation(_ScanProfile);
                if (!ret)
                {
                    _IsL2ScanCompleted = true;
                }

                profileLog?.DebugEvent(LogScenarioEvent.Dcp,"for Dcp/Rcdp scan complete");
                // Polls every 500 ms until ScanDataCallback sees DcpScanEnded.
                while (!_IsL2ScanCompleted)
                {
                    profileLog?.VerboseEvent(LogScenarioEvent.Dcp,"and checking for Dcp/Rcdp scan complete");
                    Thread.Sleep(500);
                }

                profileLog?.InfoEvent(LogScenarioEvent.L2End);
            }

            // The RTLS scan is skipped on interfaces that are not active; its end is still reported,
            // since the caller waits for it.
            if(_ScanProfile.ScanParameters.ScanProfileEnum.HasFlag(IxvaliaProtocolType.Rtls) && scanInterface.IsActive)
            {
                _ScanResultDelegate.ScanStatus?.Invoke(ScanStatus.L3Start, string.Empty, string.Empty);
                profileLog?.InfoEvent(LogScenarioEvent.L3Start);
                _RtlsScanManager.PerformRtlscScan(scanInterface, operationsIdentifier);
            }
            else if (_ScanProfile.ScanParameters.ScanProfileEnum.HasFlag(IxvaliaProtocolType.Rtls))
            {
                _ScanResultDelegate.ScanStatus?.Invoke(ScanStatus.RtlsScanCompleted, string.Empty, string.Empty);
            }

            // ICMP runs only for one of these four protocol flags and a non-empty IP range string;
            // otherwise completion is reported here instead.
            if ((_ScanProfile.ScanParameters.ScanProfileEnum.HasFlagFast(IxvaliaProtocolType.PnIo) ||
                _ScanProfile.ScanParameters.ScanProfileEnum.HasFlagFast(IxvaliaProtocolType.S7Cpu) ||
                _ScanProfile.ScanParameters.ScanProfileEnum.HasFlagFast(IxvaliaProtocolType.PnRt) ||
                _ScanProfile.ScanParameters.ScanProfileEnum.HasFlagFast(IxvaliaProtocolType.S7Proprietary)) &&
                !string.IsNullOrEmpty(_ScanProfile.ScanParameters.IcmpScanData?.IpRanges))
                {
                    profileLog?.InfoEvent(LogScenarioEvent.IcmpStart);
                    _ScanResultDelegate.ScanStatus?.Invoke(ScanStatus.IcmpScanStarted, string.Empty, string.Empty);
                    // The ICMP manager's own status updates then reach the caller through
                    // IcmpScanStatus.
                    _IcmpScanManager.PerformIcmpScan(_ScanProfile.ScanParameters, operationsIdentifier);
                }
                else
                {
                    _ScanResultDelegate.ScanStatus?.Invoke(ScanStatus.ScanCompleted, string.Empty, string.Empty);
                }

            return ret;
        }

        /// <summary>
        /// Performs Dcp operations like Blink, Reset and Set on Dcp device or entire network
        /// If dcpDevice is null, it will perfrom Dcp Get on entire network
        /// </summary>
        /// <param name="scanInterface">Selected Scan Interface</param>
        /// <param name="command">Dcp Control Command Ex: DcpControlCommand.SetInNone for Dcp Get</param>
        /// <param name="subCommand">Dcp Control Sub Command Ex: DcpControlSubCommand.Temporary</param>
        /// <param name="scanResultDelegate">Delegate for operations like Blink, Reset and Set</param>
        /// <param name="dcpDevice">DcpDevice, this will be null  if Dcp Get is performed</param>
        public async void DoDcpOperationAsync(IScanInterface scanInterface, DcpControlCommand command,
            DcpControlSubCommand subCommand, IScanResultDelegate scanResultDelegate, IDcpDevice dcpDevice = null)
        {
            // When the command is not verified, the method returns without doing anything and
            // without notifying anyone.
            if (DiscoveryServiceUtils.IsCommandVerified())
            {
                try
                {
                    // Being async void, the caller cannot await this; failures are only logged in
                    // the catch below.
                    await PacketManager.CreateInstance(scanInterface, ScanDataCallback,
                            ScanDeviceDataCallback)
                        .DoDcpOperationAsync(command, subCommand, dcpDevice)
                        .ConfigureAwait(false);
                }
                catch (Exception exception)
                {
                    _Log?.ErrorEvent(LogScenarioEvent.Exception, "with Error: {Error}", exception);
                }
            }
        }

        /// <summary>
        /// Despite the name this returns at once after starting DoOperations; results come back
        /// through the response mapping.
        /// </summary>
        public void DoOperationsAsync(IScanInterface scanInterface, IScanResultDelegate scanResultDelegate,
            List<Tuple<IDiscoveryDevice, ControlOperations>> devices, string operationsIdentifier)
        {
            _BulkConfigurationResultDelegate = scanResultDelegate;
            var packetManager = PacketManager.CreateInstance(scanInterface, ScanDataCallback,
                ScanDeviceDataCallback);
            // Registers the caller's delegate under operationsIdentifier before operations start,
            // so that responses can be routed to it.
            packetManager.ResponseMapper.CreateMapping(operationsIdentifier, scanResultDelegate);
            packetManager.DoOperations(devices, operationsIdentifier);
        }

        /// <summary>
        /// Stops capture on that interface only; ICMP and RTLS work is untouched.
        /// </summary>
        public void StopScan(IScanInterface scanInterface)
        {
            scanInterface.StopCapture();
        }

        public void SetScanInterfaceFilter(IScanInterface scanInterface, string filter)
        {
            // A packet manager is obtained for the interface just to apply the capture filter to
            // it.
            var packetManager = PacketManager.CreateInstance(scanInterface, ScanDataCallback,
                ScanDeviceDataCallback);
            _Log?.VerboseEvent(LogScenarioEvent.Icmp, "Setting Scan Filter");
            packetManager.SetScanInterfaceFilter(filter);
        }

        public bool ValidateDcpSetParameters(IDcpDevice dcpDevice, DcpControlCommand command,
            DcpControlSubCommand subCommand)
        {
            return DiscoveryServiceUtils.ValidateDcpSetParameters(dcpDevice, command, subCommand);
        }

        /// <summary>
        /// Only DcpScanEnded matters here; it releases StartScan's layer-2 wait loop.
        /// </summary>
        private void ScanDataCallback(ScanStatus scanStatus, object data, string description)
        {
            if (scanStatus == ScanStatus.DcpScanEnded)
                _IsL2ScanCompleted = true;
        }

        /// <summary>
        /// Static, so result delegates of all instances are called one at a time.
        /// </summary>
        private static readonly object _LockObject = new object();

        private void ScanDeviceDataCallback(OverallStatus status, IDiscoveryDevice discoveredDevice,
            string description)
        {
            lock (_LockObject)
            {
                // Forwarded before the null check, so statuses with no device still reach the
                // caller.
                _ScanResultDelegate?.ScanResult(status, discoveredDevice, string.Empty, description);

                if (discoveredDevice == null)
                    return;
                // S7Cpu results are passed on but not added to the ICMP manager's list.
                if (discoveredDevice.IxvaliaProtocol == IxvaliaProtocolType.S7Cpu)
                    return;

                // Collects the pairs found so far into the ICMP manager's list, which StartScan
                // clears at the start of each scan.
                _IcmpScanManager.ScannedDevices.Add(new ValueTuple<PhysicalAddress, IPAddress>(
                    discoveredDevice.MacAddress,
                    discoveredDevice.IpAddress));
            }
        }

        private void ImReadDataCallback(OverallStatus status, IDiscoveryDevice discoveredDevice, string description)
        {
            lock (_LockObject)
            {
                // Uses the delegate stored by DoImReadOperations, under the same lock as the scan
                // callbacks.
                _ImReadResultDelegate.ScanResult(status, discoveredDevice, string.Empty, description);
            }
        }

        private void BulkConfigurationDataCallback(OverallStatus status, IDiscoveryDevice discoveredDevice,
            string description)
        {
            lock (_LockObject)
            {
                // Uses the delegate stored by DoOperationsAsync.
                _BulkConfigurationResultDelegate.ScanResult(status, discoveredDevice, string.Empty,
                    description);
            }
        }

        private void IcmpScanStatus(ScanStatus scanStatus, string deviceData, string description)
        {
            _Log?.VerboseEvent(LogScenarioEvent.Icmp,"Icmp Scan Status : {Status} for {Device}",scanStatus,deviceData);
            // Called directly, not with ?.Invoke as the other status paths are; it relies on
            // StartScan having set _ScanResultDelegate.
            _ScanResultDelegate.ScanStatus(scanStatus, deviceData, description);
        }

        protected virtual void CaptureDeviceOnOnPacketArrival(object sender, PacketCapture e)
        {
            var packet = e.GetPacket();
            _Log?.VerboseEvent(LogScenarioEvent.Icmp,"Raw packet read through PCap : {packet}",packet);
            // Raw packets are decoded and reported to the current scan delegate.
            CapturePacketReader.ReadPacket(packet, _ScanResultDelegate);
        }

        /// <summary>
        /// Async void: callers get control back at the first await, before pcap pairing is done,
        /// and must wait on _IsNetworkInitialized instead.
        /// </summary>
        private async void PopulateScanInterfaces()
        {
            lock (_InterfacesLock)
            {
                // Once initialization has completed, later calls keep the existing list and only
                // log a warning.
                if (_IsNetworkInitialized)
                {
                    _Log?.WarningEvent(LogScenarioEvent.Icmp,"Network Adapters already initialized");
                    return;
                }
            }

            List<NetworkInterface> nwInterfaces = LoadNetAdapters();
            // Each call made before initialization completes builds a fresh list and starts
            // another background pairing pass.
            _ScanInterfaces = new List<IScanInterface>();
            foreach (var networkInterface in nwInterfaces)
                if (networkInterface.OperationalStatus == OperationalStatus.Up &&
                    networkInterface.NetworkInterfaceType !=
                    NetworkInterfaceType.Loopback)
                {
                    var scanInterface = new ScanInterface(networkInterface);
                    if (scanInterface.IpAddress != null && !scanInterface.IpAddress.Equals(IPAddress.Any))
                    {
                        _Log?.VerboseEvent(LogScenarioEvent.Icmp,"Adding network interface from dotnet for {IpAddress}",scanInterface.IpAddress);
                        _ScanInterfaces.Add(scanInterface);
                    }
                }

            await Task.Run(() =>
            {
                try
                {
                    // If _CaptureDeviceList is null, ?.Count gives null and the comparison is
                    // false, so the null test on the right is what catches that case.
                    if (_CaptureDeviceList?.Count <= 0 || _CaptureDeviceList == null)
                    {
                        _CaptureDeviceList = CaptureDeviceList.Instance;
                        lock (_InterfacesLock)
                        {
                            _IsPcapInstalled = true;
                        }

                        _Log?.DebugEvent(LogScenarioEvent.Icmp,"All interfaces loaded by Pcap Driver");
                    }

                    // Counts adapters that matched a capture device; it is used only in the log
                    // line below.
                    int ni = 0;
                    foreach (var scanInterface in _ScanInterfaces)
                    {
                        // Only the concrete ScanInterface can be bound to a capture device; any
                        // other implementation is skipped.
                        if (!(scanInterface is ScanInterface _scanInterface))
                        {
                            _Log?.VerboseEvent(LogScenarioEvent.Icmp,"Pcap loaded interface is null");
                            continue;
                        }

                        foreach (var captureDevice in _CaptureDeviceList)
                        {
                            _Log?.VerboseEvent(LogScenarioEvent.Icmp,"Checking interface through PCap for {MacAddress}",scanInterface?.PhysicalAddress);
                            // Tries the capture devices in order and stops at the first that the
                            // interface accepts, so each adapter binds to at most one device.
                            if (_scanInterface.InitializeScanInterface(captureDevice))
                            {
                                _Log?.DebugEvent(LogScenarioEvent.Icmp, "Loaded interface {MacAddress}:{IPAddress} through PCap", scanInterface?.PhysicalAddress, scanInterface?.IpAddress);
                                ni++;
                                break;
                            }
                        }
                    }

                    lock (_InterfacesLock)
                    {
                        // Set only after all pairing is done; this releases the waits in StartScan
                        // and IsDriverInstalled.
                        _IsNetworkInitialized = true;
                    }
                    _Log?.InfoEvent(LogScenarioEvent.Icmp,"{Number} Interfaces are loaded through PCap",ni);
                }
                catch (Exception ex)
                {
                    // On PcapException, both flags are set together. Waiters stop, and
                    // IsDriverInstalled returns false. Other exceptions only mark
                    // initialization as finished so that waiters stop.
                    lock (_InterfacesLock)
                    {
                        if (ex is PcapException)
                            _IsPcapInstalled = false;
                        _IsNetworkInitialized = true;
                    }
                    _Log?.ErrorEvent(LogScenarioEvent.Icmp,"Loading interfaces error from Pcap with: {Error}",ex);
                }
                finally
                {
                    _Log?.VerboseEvent(LogScenarioEvent.Icmp,"Completed loading all interfaces");
                }
            }).ConfigureAwait(false);

            // Runs after the background task, so it reflects whatever capture list that task
            // loaded.
            if(_CaptureDeviceList?.Count <= 0 || _CaptureDeviceList == null)
                _Log?.WarningEvent(LogScenarioEvent.Icmp,"No valid interfces loaded by PCap");
            
        }

        private List<NetworkInterface> LoadNetAdapters()
        {
            // Returns every adapter the OS reports; filtering by status, type and address happens
            // in PopulateScanInterfaces.
            return NetworkInterface.GetAllNetworkInterfaces().ToList();
        }

        private void RtlsScanStatus(ScanStatus scanStatus, string deviceData, string description)
        {
            // Passes RTLS statuses, including RtlsScanCompleted, straight through to the current
            // scan delegate.
            _ScanResultDelegate.ScanStatus?.Invoke(scanStatus, deviceData, description);
        }

        /// <summary>
        /// Performs Im Read Operation
        /// </summary>
        /// <param name="selectedInterface">User selected Scan Interface</param>
        /// <param name="scanResultDelegate">Im Read Scan Result Delegate</param>
        /// <param name="devices">IM Device List</param>
        /// <param name="operationsIdentifier">Longest common prefix between Mac Addresses of selected devices</param>
        public void DoImReadOperations(IScanInterface selectedInterface, IScanResultDelegate scanResultDelegate,
            List<Tuple<IDiscoveryDevice, ControlOperations>> devices, string operationsIdentifier)
        {
            // Only the stored delegate and the response mapping refer to scanResultDelegate; the
            // packet manager itself still gets ScanDeviceDataCallback for device results.
            _ImReadResultDelegate = scanResultDelegate;
            var packetManager = PacketManager.CreateInstance(selectedInterface, ScanDataCallback,
                ScanDeviceDataCallback);
            // Responses for this identifier are routed to the Im Read delegate through the mapper.
            packetManager.ResponseMapper.CreateMapping(operationsIdentifier, scanResultDelegate);
            packetManager.DoOperations(devices, operationsIdentifier);
        }

        public void CancelOperationsSession(string sessionIdentifier)
        {
        }
    }
}
