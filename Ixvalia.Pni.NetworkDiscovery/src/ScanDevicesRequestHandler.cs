/*
 * Runs a device scan on the interface chosen for a request, then fetches system data for the
 * devices it found, and streams every device and status message to the request's client context.
 * Handle checks the interface and settings, builds a scan profile and starts discovery with
 * ScanDeviceFoundHandler and ScanStatusHandler as callbacks. Found devices are collected under a
 * static lock and forwarded at once. On ScanCompleted the collected list becomes the pending list,
 * the handler registers itself as a background handler, and GetSystemDataInformation queues one IO
 * operation per eligible device. StatusHandler removes each device from the pending list as its
 * result arrives. Pause cancels the IO session, and Resume restarts the fetch under a new session
 * identifier for whatever is still pending.
 */
using MediatR;
using Siemens.Rtls.Interfaces;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Core.Interfaces.Enums;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Discovery;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Common;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.NetworkDiscovery.Utils;
using Ixvalia.Pni.Utilities;
using Ixvalia.Pni.Utilities.Converters;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;

namespace Ixvalia.Pni.NetworkDiscovery
{
    /// <summary>
    /// Implements the background handler interface so that it can be registered with the request
    /// handlers manager under the original operations identifier while system data is fetched, and
    /// be paused, resumed or cancelled there.
    /// </summary>
    public class ScanDevicesRequestHandler : RequestHandler<ScanDevicesRequest>, IPniBackgroundRequestHandler
    {
        /// <summary>
        /// Gates ScanDeviceFoundHandler: devices reported while this is false are dropped. It is
        /// set just before the scan starts and cleared in SendScanCompelete.
        /// </summary>
        bool _IsScanInProgress;
        /// <summary>
        /// While true, SendScanCompelete returns without notifying, so a ScanCompleted that arrives
        /// before RtlsScanCompleted does not end the scan for the client. It is set in Handle when
        /// the settings enable RTLS and cleared on RtlsScanCompleted.
        /// </summary>
        bool _IsRtlsScanInProgress;
        /// <summary>
        /// True from the moment IO actions for system data are executed until the completion
        /// callback runs; ScanStatusHandler does not start another fetch while it is set.
        /// </summary>
        bool _IsGetSystemDataInprogress;
        bool _CompleteScan;
        /// <summary>
        /// Instance lock shared by StatusHandler, UpdateIpAddress, Pause and Resume, so a status
        /// callback cannot change the pending list while a pause or restart is in progress.
        /// </summary>
        private object _Lock = new object();
        /// <summary>
        /// Every non-null device reported while the scan is in progress, guarded by deviceScanLock;
        /// Handle does not clear it.
        /// </summary>
        List<IDiscoveryDevice> _DiscoveredDevices;
        private readonly INetworkDiscovery _NetworkDiscovery;
        private readonly IAppSettingManagement _SettingManagement;
        private readonly IIOService _IoService;
        IDeviceInformationModelService _DeviceInformationModelService;
        ScanDevicesRequest _Request;

        IScanInterface _SelectedInterface;
        IOBulkConfigurationHandler _IOBulkConfigurationHandler;
        /// <summary>
        /// Keyed by MAC address string and holding the devices queued in the current system-data
        /// round; an existing key means the device is already queued. The same instance is handed
        /// to IOBulkConfigurationHandler, and it is cleared at the start and end of each round.
        /// </summary>
        private readonly IDictionary<string, DeviceConfigurationsActionData> _DeviceConfigurationsDataCache;
        /// <summary>
        /// Devices whose system data has not arrived yet. Handle resets it, ScanCompleted replaces
        /// it with a snapshot of the found devices, StatusHandler shrinks it, and Resume restarts
        /// the fetch with what is left.
        /// </summary>
        IList<IDiscoveryDevice> _PendingOperations = null;
        IRequestHandlersManager _RequestHandlersManager;
        /// <summary>
        /// Key under which this handler is added to and removed from the request handlers manager;
        /// it stays fixed across Resume, while _CurrentOperationsIdentifier changes.
        /// </summary>
        string _OriginalOperationsIdentifier;
        /// <summary>
        /// Session identifier of the active work: Pause cancels its IO session, Cancel cancels its
        /// discovery session, and Resume replaces it with a new GUID.
        /// </summary>
        string _CurrentOperationsIdentifier;
        /// <summary>
        /// Static, so device-found callbacks are serialized across all instances of this handler,
        /// not just within one scan.
        /// </summary>
        private static readonly object deviceScanLock = new object();
        /// <summary>
        /// Static, so status notifications from ScanStatusHandler are serialized across all
        /// instances.
        /// </summary>
        private static readonly object deviceSStatusLock = new object();
        private EventLogger _Log;
        PniAppSetting _AppSettings;
        public bool IsPaused { get; private set; }
        /// <summary>
        /// Set only by Cancel and never cleared here; once set, found devices, system-data
        /// statuses, the fetch completion and Resume are all ignored.
        /// </summary>
        public bool IsCancelled { get; private set; }
        public bool IsBackgroundHandler => true; // Constant

        /// <summary>
        /// The found-device list and the configuration cache are created once here and live as long
        /// as the instance.
        /// </summary>
        public ScanDevicesRequestHandler(INetworkDiscovery networkDiscovery,
                                         IIOService ioService,
                                         IRequestHandlersManager requestHanlderManager,
                                         IDeviceInformationModelService deviceInformationService,
                                         IAppSettingManagement settingManagement,
                                         ILoggerService loggerService)
        {
            _NetworkDiscovery = networkDiscovery;

            _RequestHandlersManager = requestHanlderManager;
            _IoService = ioService;
            _SettingManagement = settingManagement;
            // The logger is narrowed step by step: Handle adds the session and
            // GetSystemDataInformation switches to the System scenario.
            _Log = loggerService.EventLogger.ForClass<ScanDevicesRequestHandler>().ForScenario(LogScenario.Scan);
            _DeviceInformationModelService = deviceInformationService;
            _DiscoveredDevices = new List<IDiscoveryDevice>();

            _CompleteScan = false;
            // A concurrent dictionary; the same instance is passed to each
            // IOBulkConfigurationHandler and read from its status callbacks.
            _DeviceConfigurationsDataCache = new ConcurrentDictionary<string, DeviceConfigurationsActionData>();
        }

        /// <summary>
        /// Starts the scan and returns; devices and statuses then arrive through the two callbacks
        /// passed to StartScan.
        /// </summary>
        protected override void Handle(ScanDevicesRequest request)
        {
            // Reset pending operations
            _PendingOperations = new List<IDiscoveryDevice>();
            // Stored first, because every notification path (SendScanStatus, the callbacks,
            // GetIpRange) sends through _Request.ClientContext.
            _Request = request;
            _Log = _Log?.ForSession(_Request?.ClientContext?.OperationsIdentifier);
            // May return null, which the interface check below and the final else branch handle.
            _SelectedInterface = CommonUtility.GetSelectedScanInterfaceAndCheckL2Protocols(_Request, _SettingManagement, _NetworkDiscovery, checkForSelectedProtocol: true);

            _AppSettings = new PniAppSetting();
            // Loads the settings by reference into the fresh PniAppSetting, passing the "admin"
            // argument.
            _SettingManagement.GetAppSettings("admin", ref _AppSettings);
            // Both identifiers start equal; only Resume makes them differ.
            _OriginalOperationsIdentifier = request?.ClientContext.OperationsIdentifier;
            _CurrentOperationsIdentifier = request?.ClientContext.OperationsIdentifier;

            // An invalid interface ends the request with a ScanCompleted status instead of
            // starting a scan.
            if (!CommonUtility.IsInterfaceValid(_SelectedInterface, request?.ClientContext))
            {
                _Log?.ErrorEvent(LogScenarioEvent.FailedToStartScanAsInterfaceInvalid, "");
                SendScanCompelete();
                return;
            }
            // Raising the RTLS flag before the scan starts keeps SendScanCompelete silent until
            // RtlsScanCompleted arrives.
            if (_AppSettings.IsRtls)
            {
                _IsRtlsScanInProgress = true;
            }

            // For these setting modes an uninitialized IO layer only sends an IOError
            // notification; execution continues to the scan below.
            if (!_IoService.IsIOLayerInitialized)
            {
                if (_AppSettings.IsRox2Win || _AppSettings.IsScalanceIcmp || _AppSettings.IsRosIcmp)
                {
                    _Log?.ErrorEvent(LogScenarioEvent.FailedToStartScanAsIOLayerIsNotInitialized, "");
                    var status = CommonUtility.CreateMessage("IOError-CouldNotScan", string.Empty, Status.NotOk);
                    request?.ClientContext.NotifyData(status.ToTransferObjectData());
                }
            }

            // Condition to handle when Npcap is not installed
            if (_SelectedInterface != null)
            {
                // Device callbacks are accepted only after this is set.
                _IsScanInProgress = true;
                _IsGetSystemDataInprogress = false;

                // A non-null result is the status to send to the client; the request then returns
                // without starting the scan.
                var retStatus = CommonUtility.CheckIfPcapInstalled(_NetworkDiscovery);
                if (retStatus != null)
                {
                    _Log?.ErrorEvent(LogScenarioEvent.FailedToScanAsNpcapNotInstalled, "");
                    _Request?.ClientContext?.NotifyData(retStatus.ToTransferObjectData());
                    return;
                }

                // The profile combines the selected L2 protocols with ICMP timing and the IP range
                // from GetScanParameters.
                var scanProfile = new ScanProfile(GetScanParameters(_AppSettings));

                _Log?.InfoEvent(LogScenarioEvent.StartedScan, "");
                // The result delegate routes each found device to ScanDeviceFoundHandler and each
                // status change to ScanStatusHandler.
                _NetworkDiscovery.StartScan(request?.ClientContext?.OperationsIdentifier,  // OperationsIdentifier
                                            _SelectedInterface,                                 // ScanInterface
                                            scanProfile,                                        // ScanProfile
                                            ScanResultDelegate.GetInstance(ScanDeviceFoundHandler, ScanStatusHandler));    // Results Delegate
            }
            else
            {
                // No interface was selected, so the client gets ScanCompleted directly.
                SendScanCompelete();
            }
        }

        /// <summary>
        /// The defaults of 300 ms and 3 trials apply only when settings are null; for example, null
        /// settings give IcmpScanParameters(300, 3, null), since GetIpRange(null) returns null.
        /// </summary>
        private ScanParameters GetScanParameters(PniAppSetting appSettings)
        {
            var scanProtocolsType = CommonUtility.GetSelectedL2Protocols(_SettingManagement);

            var icmpScanParameters = new IcmpScanParameters(appSettings?.TimeOutIntervalInMilliSeconds ?? 300, appSettings?.NumberOfTrials ?? 3, GetIpRange(appSettings));
            return new ScanParameters(scanProtocolsType, icmpScanParameters);
        }

        /// <summary>
        /// Handler to Tell IoBulk to send the scan complete notification to client.
        /// </summary>
        private void SendScanCompelete()
        {
            // With RTLS still pending nothing is sent and _IsScanInProgress stays true, so devices
            // keep being accepted until a ScanCompleted arrives after RtlsScanCompleted.
            if (_IsRtlsScanInProgress)
            {
                return;
            }
            _IsScanInProgress = false;
            _Log?.InfoEvent(LogScenarioEvent.ScanStatusReceivedScanDisabled, "");
            SendScanStatus(nameof(ScanStatus.ScanCompleted));
        }

        #region Scan Status Handler

        /// <summary>
        /// RtlsScanCompleted clears the RTLS flag and then falls to the else branch, so the client
        /// also receives it as an ordinary status message.
        /// </summary>
        void ScanStatusHandler(ScanStatus status, string deviceData, string description)
        {
            if (status.Equals(ScanStatus.RtlsScanCompleted))
            {
                _Log?.InfoEvent(LogScenarioEvent.RtlsScanCompetedAndReceivedInNetworkDiscoveryHandler, "");
                _IsRtlsScanInProgress = false;
            }
            _Log?.VerboseEvent(LogScenarioEvent.ReceivedStatus, "{Status} status received", status);

            // Handle status to notify client
            if (status.Equals(ScanStatus.ScanCompleted))
            {
                // Runs before the system data fetch and sends ScanCompleted unless RTLS is still
                // pending; the fetch below starts either way.
                SendScanCompelete();

                // A fetch whose IO actions are still running is not restarted by a repeated
                // ScanCompleted.
                if (!_IsGetSystemDataInprogress)
                {
                    List<IDiscoveryDevice> devices;
                    lock (deviceScanLock)
                    {
                        // Copied under the same lock that ScanDeviceFoundHandler holds, so devices
                        // added later do not change the list being iterated.
                        devices = _DiscoveredDevices.ToList();
                    }
                    // A separate copy: the pending list shrinks as results arrive, while the
                    // devices list is iterated by GetSystemDataInformation.
                    _PendingOperations = devices.ToList();
                    // Registered under the original identifier; the completion callback removes it
                    // under that same key.
                    _RequestHandlersManager.AddBackGroundHandler(_OriginalOperationsIdentifier, this);
                    GetSystemDataInformation(devices, _OriginalOperationsIdentifier);
                }
            }
            else
            {
                var scanActionStatus = new ScanActionStatusData { Status = status.ToString(), DeviceIdentifier = deviceData, Description = description };

                lock (deviceSStatusLock)
                {
                    // Status notifications go through the static status lock shared by all
                    // instances.
                    _Request.ClientContext.NotifyData(scanActionStatus.ToTransferObjectData(), 100);
                }
            }
        }
        #endregion

        #region System Data information

        /// <summary>
        /// Called with the snapshot after ScanCompleted and by Resume with the pending list and a
        /// new GUID; it builds a new bulk handler, queues eligible devices and either executes the
        /// IO actions or completes at once.
        /// </summary>
        void GetSystemDataInformation(IList<IDiscoveryDevice> discoveryDevices, string operationsIdentifier)
        {
            _Log = _Log?.ForScenario(LogScenario.System);

            // Detaches the previous manager's completion event before replacing the handler, so an
            // earlier round's completion cannot end this one.
            if (_IOBulkConfigurationHandler != null && (_IOBulkConfigurationHandler.DeviceConfigurationManager is not null))
            {
                _IOBulkConfigurationHandler.DeviceConfigurationManager.AllOperationsCompleted -= IODeviceConfigurationManager_OperationsCompleted;
                _IOBulkConfigurationHandler.DeviceConfigurationManager = null;
                _IOBulkConfigurationHandler = null;
            }

            // Clean up cache
            _DeviceConfigurationsDataCache.Clear();

            _IsGetSystemDataInprogress = false;
            // The new handler shares the cache and reports each device's result to StatusHandler.
            _IOBulkConfigurationHandler = new IOBulkConfigurationHandler(_IoService,
                                                                         StatusHandler, statusHandler: null, IOActionType.LaunchDeviceDiscovery, (RequestPriorityType.Normal, RequestPriorityValue.Medium), _DeviceConfigurationsDataCache, _Log, operationsIdentifier, false, true);

            foreach (var discoveredDevice in discoveryDevices)
            {
                // Devices without a usable IP address are not queued.
                if (IpAddressUtility.IsDeviceIpAddressUnspecified(discoveredDevice.IpAddress))
                    continue;

                var deviceConfigurationsActionData = new DeviceConfigurationsActionData();

                // CurrentDeviceData is a clone of the model, while NewConfigurationData is the
                // live model itself.
                deviceConfigurationsActionData.CurrentDeviceData = discoveredDevice.GetModel().Clone();
                deviceConfigurationsActionData.NewConfigurationData = discoveredDevice.GetModel();

                // Matching is case-insensitive, so any manufacturer containing "rtls" in any case,
                // or a device found only by ICMP, gets no system-data request.
                if (deviceConfigurationsActionData.CurrentDeviceData.Manufacturer.Contains("RTLS", StringComparison.InvariantCultureIgnoreCase)
                    || deviceConfigurationsActionData.CurrentDeviceData.ScanProtocol.Equals("ICMP", StringComparison.InvariantCultureIgnoreCase))
                {
                    _Log?.DebugEvent(LogScenarioEvent.IgnoredDeviceForLaunchDeviceDiscovery, "Ignoring {Device} for fetching System Data, Either RTLS or ICMP only", discoveredDevice.MacAddress);
                    continue;
                }

                // With several entries for one MAC, only the first is queued.
                if (_DeviceConfigurationsDataCache.Keys.Contains(discoveredDevice.MacAddress.ToString()))
                {
                    continue;
                }
                _Log?.VerboseEvent(LogScenarioEvent.AddedDeviceForLaunchDeviceDiscovery, "Adding {Device} for fetching System Data", discoveredDevice.MacAddress);

                _DeviceConfigurationsDataCache.Add(discoveredDevice.MacAddress.ToString(), deviceConfigurationsActionData);
                _IOBulkConfigurationHandler.CheckAndAddIOLayerActionNeededDevice(deviceConfigurationsActionData.CurrentDeviceData, deviceConfigurationsActionData.CurrentDeviceData.Clone(), Operations.OperationLaunchDeviceDiscovery);
            }
            // Sent even when nothing was queued; in that case FinishedGettingSystemData follows
            // immediately from the else branch.
            SendScanStatus(ScanStatus.StartedGettingSystemData.ToString());

            // IO work runs only when at least one device needed an action and the IO layer is
            // initialized; otherwise completion runs synchronously on this thread.
            if (_IOBulkConfigurationHandler.IOActionsNeeded && _IoService.IsIOLayerInitialized)
            {
                // Blocks the calling thread for four seconds; when called from Resume this happens
                // while _Lock is held, so StatusHandler waits as well.
                Thread.Sleep(4000);     // Sleep, in case if blinking operation was also perfomed
                _Log?.InfoEvent(LogScenarioEvent.StartedLaunchDeviceDiscoveryOperation, "for {Count} devices", _DeviceConfigurationsDataCache.Count);
                // Subscribed before Execute so that a completion raised during Execute is not
                // missed.
                _IOBulkConfigurationHandler.DeviceConfigurationManager.AllOperationsCompleted += IODeviceConfigurationManager_OperationsCompleted;
                _IOBulkConfigurationHandler.Execute();
                // Stays true until the completion callback clears it, which keeps
                // ScanStatusHandler from starting a second fetch.
                _IsGetSystemDataInprogress = true;
            }
            else
            {
                IODeviceConfigurationManager_OperationsCompleted();
            }
        }

        /// <summary>
        /// A completion reported while paused or cancelled is dropped and the handler stays
        /// registered; Resume then starts a new round whose own completion finishes the flow.
        /// </summary>
        void IODeviceConfigurationManager_OperationsCompleted()
        {
            if (IsPaused || IsCancelled)
            {
                _Log?.VerboseEvent(LogScenarioEvent.IgnoredLaunchDeviceDiscoveryCallbackAsOperationsPaused, "In Paused state: Ignoring System Data Finish");
                return;
            }

            // Removed under the original identifier even if Resume has changed the current one.
            _RequestHandlersManager?.RemoveHandler(_OriginalOperationsIdentifier);

            _Log.DebugEvent(LogScenarioEvent.LaunchDeviceDiscoveryCompleted, "System Data Fetch IO Operations completed");
            // On the synchronous path the event was never subscribed, and removing a handler that
            // was not added has no effect.
            _IOBulkConfigurationHandler.DeviceConfigurationManager.AllOperationsCompleted -= IODeviceConfigurationManager_OperationsCompleted;
            _IOBulkConfigurationHandler.DeviceConfigurationManager = null;

            _Log.InfoEvent(LogScenarioEvent.FinishedLaunchDeviceDiscovery, "");
            SendScanStatus(ScanStatus.FinishedGettingSystemData.ToString());
            // After clearing, late statuses from this round find no cache entry and StatusHandler
            // ignores them.
            _DeviceConfigurationsDataCache.Clear();

            // Additional step for cleanup - that will be useful for next flow
            _IsGetSystemDataInprogress = false;
        }

        #endregion

        #region IM Data for Scan Device handler

        /// <summary>
        /// Reacts to IM data reading statuses: overall completion marks the scan complete and tells
        /// the client, and each device result may forward the device model.
        /// </summary>
        void DeviceUpdate(OverallStatus status, IDiscoveryDevice device)
        {
            if (status == OverallStatus.DeviceImDataReadingCompleted)
            {
                _Log?.InfoEvent(LogScenarioEvent.AllSystemDataReceived, "");
                _CompleteScan = true;
                SendScanStatus("ImDataReadCompleted");
                return;
            }
            else if (status == OverallStatus.DeviceImDataReadingFailed)
            {
                // A failed read still forwards the device when partial IM data was read; the cast
                // to IDcpDevice gives null for other devices, which are then not sent.
                if ((device as IDcpDevice)?.ImDataInfo != null)
                {
                    _Request.ClientContext.NotifyData(device.GetModel().ToTransferObjectData(), 1);
                    _Log?.InfoEvent(LogScenarioEvent.SendingPartialIMDataInfo, "for {MacAddress}", device.MacAddress);
                    _Log?.DebugEvent(LogScenarioEvent.IMDataReceived, "IM Data for Device {MacAddress}, MLFB: {OrderId}, FwVersion: {FirmwareVersion}", device.MacAddress, (device as IDcpDevice)?.ImDataInfo?.OrderId.Item2, (device as IDcpDevice)?.ImDataInfo?.FirmwareVersion.Item2);
                }
            }

            if (status == OverallStatus.DeviceImDataReadingSucceeded)
            {
                _Request.ClientContext.NotifyData(device.GetModel().ToTransferObjectData(), 1);
                _Log?.InfoEvent(LogScenarioEvent.SendingPartialIMDataInfo, "for {MacAddress}", device.MacAddress);


                _Log?.DebugEvent(LogScenarioEvent.IMDataReceived, "IM Data for Device {MacAddress}, MLFB: {OrderId}, FwVersion: {FirmwareVersion}", device.MacAddress, (device as IDcpDevice)?.ImDataInfo?.OrderId.Item2, (device as IDcpDevice)?.ImDataInfo?.FirmwareVersion.Item2);
                _Log?.VerboseEvent(LogScenarioEvent.IMDataReceived, "Device {MacAddress},  Pbus Parameters - Is Initialized: {IsPBusParameterInitialized}", device.MacAddress, (device as IDcpDevice)?.PbusParameters?.IsInitialized);
                _Log?.VerboseEvent(LogScenarioEvent.IMDataReceived, "Device {MacAddress},  Selected DHCP mode: {DhcpSelectedOption}, Client ID: {ClientId}", device.MacAddress, device.GetModel().DhcpSelectedOption, device.GetModel().ClientId);
            }
            // Logged for every device status; only overall completion returns before reaching it.
            _Log?.VerboseEvent(LogScenarioEvent.ReceivedIMDataStatus, "IM Data status for Device {Device} with IP {IP Address} is {Status}", device.MacAddress, device.IpAddress, status.ToString());
        }


        /// <summary>
        /// Per-device result callback of IOBulkConfigurationHandler, run under _Lock so it cannot
        /// interleave with Pause, Resume or UpdateIpAddress.
        /// </summary>
        void StatusHandler(OverallStatus status, IDiscoveryDevice discoveredDevice, string channel = "", string description = "")
        {
            lock (_Lock)
            {
                // A result arriving after Pause is dropped and its device stays pending, so Resume
                // asks for it again.
                if (IsPaused || IsCancelled)
                {
                    _Log?.DebugEvent(LogScenarioEvent.IgnoredSystemDataFetchStatusAsOperationsPaused, "In Paused state: Ignoring System Data fetch status for {Device}", discoveredDevice?.MacAddress.ToString());
                    return;
                }

                var mac = discoveredDevice?.MacAddress.ToString();
                var deviceData = discoveredDevice?.GetModel();

                // Only devices queued in the current round are handled; a null device or an
                // unknown MAC is ignored.
                if (mac is not null && _DeviceConfigurationsDataCache.Keys.Contains(mac))
                {
                    var deviceInformation = _DeviceConfigurationsDataCache[mac];
                    // Any status for a queued device, including failure, removes it from the
                    // pending list, so Resume will not retry it.
                    CompletePendingOperations(mac);

                    switch (status)
                    {
                        case OverallStatus.DeviceLaunchDeviceDiscoveryCompleted:
                            _Log?.InfoEvent(LogScenarioEvent.SendingCompleteSystemDataInfo, "for {Device}", discoveredDevice.MacAddress.ToString());

                            // Contact, location and name are copied from the cache entry's
                            // CurrentDeviceData into the model sent to the client.
                            deviceData.DeviceContact = deviceInformation.CurrentDeviceData.DeviceContact;
                            deviceData.DeviceLocation = deviceInformation.CurrentDeviceData.DeviceLocation;
                            deviceData.DeviceName = deviceInformation.CurrentDeviceData.DeviceName;

                            _Request.ClientContext.NotifyData(deviceData.ToTransferObjectData(), 1);
                            break;
                        // A failed fetch is only logged; the client keeps the data it received
                        // during the scan.
                        case OverallStatus.DeviceLaunchDeviceDiscoveryFailed:
                            _Log?.InfoEvent(LogScenarioEvent.SendingPartialSystemDataInfo, "for {Device}", discoveredDevice.MacAddress.ToString());
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Runs under the static scan lock and ignores devices after cancellation, after the scan
        /// ended, or when null.
        /// </summary>
        void ScanDeviceFoundHandler(OverallStatus status, IDiscoveryDevice discoveredDevice, string channel, string description)
        {
            lock (deviceScanLock)
            {
                if (IsCancelled || !_IsScanInProgress || discoveredDevice == null)
                    return;

                // The interface object is kept for the later system-data round, while the client
                // receives its model below.
                _DiscoveredDevices.Add(discoveredDevice);

                _Log?.InfoEvent(LogScenarioEvent.ReceivedDevice, "{Device}", discoveredDevice.MacAddress.ToString());

                var otherDevice = discoveredDevice.GetModel();
                // A device with an all-zero MAC is not registered with the device information
                // service, but it is still sent to the client.
                if (otherDevice != null && !otherDevice.MacAddress.ToString().Equals("000000000000"))
                {
                    UpdateDeviceInformation(otherDevice);
                }
                // The decoded station name replaces the raw one on Success or
                // CouldNotDeduceStationNameType; for any other result the raw name is kept.
                var conversionStatus = StationNameConverter.DecodePnNameOfStation(otherDevice.NameOfStation, out string decodedName);
                if (conversionStatus == ProfinetNameConversionStatus.Success || conversionStatus == ProfinetNameConversionStatus.CouldNotDeduceStationNameType)
                {
                    otherDevice.NameOfStation = decodedName;
                }
                _Request.ClientContext.NotifyData(otherDevice.ToTransferObjectData(), 1);
            }
        }



        /// <summary>
        /// Registers the device with the shared device information service and sets its device
        /// family from the scan protocol, unless a family fetch has already started.
        /// </summary>
        void UpdateDeviceInformation(DeviceScanData device)
        {
            var iDevice = device.ToIDevice();

            var deviceInformation = new Core.Interfaces.DeviceInformationModel(iDevice.MacAddress, iDevice.IpConfiguration.IpAddress, iDevice.DeviceType, iDevice.DeviceId, iDevice.Family)
            {
                State = DeviceInformationFetchState.Default
            };

            // overRideExisting is false; the state and family the rest of the method reads come
            // from the returned result.
            var result = _DeviceInformationModelService.AddDeviceInformation(deviceInformation, overRideExisting: false);

            // No need to check if no other task has already initiated fetching of device family, because previous 
            // attempt should have failed and state in device information model service should not have this info
            if (result.State.HasFlag(DeviceInformationFetchState.DeviceFamilyFetchStarted))
                return;

            // A family already carried by the scan data is stored first; the protocol branches
            // below can then overwrite it.
            if (device.DeviceFamily != DeviceFamily.None)
            {
                _DeviceInformationModelService.UpdateDeviceFamily(iDevice.MacAddress, device.DeviceFamily);
            }

            // ICMP devices start a background family fetch, while LLDP, IXVALIA_L2 and PNIO_DCP
            // devices get a fixed family directly.
            if (device.ScanProtocol.Equals(IxvaliaProtocolType.Icmp.FirstName()))
            {
                _DeviceInformationModelService.FetchScalenceDeviceFamilyInBackGround(iDevice);
            }
            else if (device.ScanProtocol.Equals(IxvaliaProtocolType.LLDP.FirstName()) || device.ScanProtocol.Equals(IxvaliaProtocolType.IXVALIA_L2.FirstName()))
            {
                _DeviceInformationModelService.UpdateDeviceFamily(iDevice.MacAddress, DeviceFamily.NonSiemensDevice);
            }
            else if (device.ScanProtocol.Equals(IxvaliaProtocolType.PNIO_DCP.FirstName()))
            {
                _DeviceInformationModelService.UpdateDeviceFamily(iDevice.MacAddress, DeviceFamily.PnioDevice);
            }

            // The family is taken from the result returned by AddDeviceInformation, not from the
            // values passed to UpdateDeviceFamily above.
            device.DeviceFamily = result.Family;
            _Log?.DebugEvent(LogScenarioEvent.UpdatedDeviceFamily, "Device family of {Device}: {DeviceFamily}", device.MacAddress.ToString(), device.DeviceFamily);
        }

        /// <summary>
        /// Helper method to notify client about Scan Status 
        /// </summary>
        private void SendScanStatus(string scanStatus)
        {
            // Only Status is filled; device identifier and description are left at their defaults.
            var status = new ScanActionStatusData { Status = scanStatus };
            _Request?.ClientContext.NotifyData(status.ToTransferObjectData(), 100);
        }

        /// <summary>
        /// Retrieving the Ip range for ICMP scan based on the IP Range Value
        /// </summary>
        /// <param name="appSetting"></param>
        /// <returns></returns>
        private string GetIpRange(PniAppSetting appSetting)
        {
            // Validation runs only when ICMP is enabled and a range is set; otherwise the raw
            // value, possibly null or empty, is returned.
            if (appSetting != null && appSetting.IsIcmp && !string.IsNullOrEmpty(appSetting.IpRange))
            {
                var appSettingIpRangeValidationData = appSetting.IpRange.ValidateIpRange();

                NotificationActionData actionData = null;
                // An invalid range only produces a warning for the client; the scan goes on with
                // whatever range the validator returns.
                if (!appSettingIpRangeValidationData.IsValid)
                {
                    // An unreadable file gives the InvalidImportFile warning, and a readable file
                    // gives InvalidInput when it has data or no valid range.
                    if (!appSettingIpRangeValidationData.IsValidFile)
                    {
                        actionData = new NotificationActionData()
                        {
                            Heading = "ICMPScanWarning",
                            ShortDescription = "ICMPScanInvalidImportFile",
                            DetailedDescription = "ICMPScanInvalidImportFile",
                            MessageType = MessageType.Warning
                        };

                        _Log?.WarningEvent(LogScenarioEvent.IgnoreBecauseIsInValid, "Invalid IP Range file");
                    }
                    else if (appSettingIpRangeValidationData.IsValidFile)
                    {
                        if (appSettingIpRangeValidationData.FileHasData || !appSettingIpRangeValidationData.HasAnyValidRange)
                        {
                            actionData = new NotificationActionData()
                            {
                                Heading = "ICMPScanWarning",
                                ShortDescription = "ICMPScanInvalidInput",
                                DetailedDescription = "ICMPScanInvalidInput",
                                MessageType = MessageType.Warning
                            };
                            _Log?.WarningEvent(LogScenarioEvent.IgnoreBecauseIsInValid, "Invalid Data in IP Range file");
                        }
                    }
                    if (actionData != null)
                    {
                        _Request.ClientContext.NotifyData(actionData.ToTransferObjectData(), 100);
                    }
                }
                // Returns the validator's range, not the raw setting, whether or not validation
                // passed.
                return appSettingIpRangeValidationData.IpRange;
            }
            return appSetting?.IpRange;
        }

        /// <summary>
        /// Removes only the first pending device with this MAC; it is called under _Lock from
        /// StatusHandler.
        /// </summary>
        void CompletePendingOperations(string deviceMacAddress)
        {
            var device = _PendingOperations?.Where(x => x.MacAddress.ToString().Equals(deviceMacAddress)).ToList();
            if (device?.Count > 0)
            {
                _Log?.DebugEvent(LogScenarioEvent.RemovingPendingSystemData, "Removing {Device} from System Data Pending List", deviceMacAddress);
                _PendingOperations.Remove(device[0]);
            }
        }

        /// <summary>
        /// Changes the IP address of the first pending device with this MAC, so that a later Resume
        /// addresses it at the new IP; it runs under _Lock.
        /// </summary>
        public void UpdateIpAddress(PhysicalAddress macAddress, IPAddress ipAddress)
        {
            lock (_Lock)
            {
                var device = _PendingOperations?.Where(x => x.MacAddress.ToString().Equals(macAddress.ToString())).ToList();
                if (device?.Count > 0)
                {
                    _Log?.DebugEvent(LogScenarioEvent.UpdatingIpAddressForPendingDevice, "Updating IpAddress from {Old} to {New} for {Device} from System Data Pending List", device[0].IpAddress, ipAddress, macAddress);
                    device[0].IpAddress = ipAddress;
                }
            }
        }
        /// <summary>
        /// Marks the handler paused and cancels the current IO session, keeping the pending list
        /// for Resume; it has no effect after Cancel.
        /// </summary>
        public void Pause()
        {
            lock (_Lock)
            {
                if (IsCancelled)
                    return;

                IsPaused = true;

                _Log?.InfoEvent(LogScenarioEvent.Paused, "of System data for {Count} Pending Devices", _PendingOperations?.Count);
                _IoService.CancelSession(_CurrentOperationsIdentifier);
            }
        }

        public void Resume()
        {
            lock (_Lock)
            {
                if (IsCancelled || !IsPaused)
                    return;

                // The pause flag is cleared before the restart is queued, so a completion that the
                // restart reports synchronously is not dropped. Status callbacks from the
                // cancelled session still wait on _Lock until the restart returns.
                IsPaused = false;

                // A restart happens only when devices remain; a new GUID puts the restarted IO
                // work in a fresh session, separate from the cancelled one, while registration
                // keeps the original identifier.
                if (_PendingOperations?.Count > 0)
                {
                    // Fire and forget
                    _CurrentOperationsIdentifier = Guid.NewGuid().ToString();
                    _Log?.InfoEvent(LogScenarioEvent.ResumedSystemDataFetch, "of System data for {Count} Pending Devices", _PendingOperations?.Count);
                    GetSystemDataInformation(_PendingOperations, _CurrentOperationsIdentifier);
                }
            }
        }

        /// <summary>
        /// Sets the cancel flag without taking _Lock and cancels the discovery session under the
        /// current identifier; from then on, callbacks and Resume do nothing.
        /// </summary>
        public void Cancel()
        {
            IsCancelled = true;

            _Log?.InfoEvent(LogScenarioEvent.CancelledAllActionsForBackgroundHandler, "of System data for {Count} Pending Devices", _PendingOperations?.Count);
            _NetworkDiscovery.CancelOperationsSession(_CurrentOperationsIdentifier);
        }
    }
}
