/*
 * Reads IM data for the scanned Profinet devices in a request and streams each device's result to
 * the client, in two phases. Handle queues one IMData operation per Profinet device with a
 * specified IP address, and ExecuteOperations hands them to the network discovery with
 * DeviceUpdate as the callback. DeviceUpdate sends each fully read device to the client, removes
 * reported devices from _PendingOperations and collects devices reported as partially read or to
 * be read again. When the discovery reports overall completion and devices were collected,
 * GetIoImDataInformation reads them through an IO bulk read handler, whose completion re-enters
 * DeviceUpdate and sends the final status. As a background handler it can be paused, resumed and
 * cancelled: Pause cancels the current session and Resume reissues what is still in
 * _PendingOperations under a new identifier, while DeviceUpdate, UpdateIpAddress, Pause and Resume
 * all take _Lock.
 */
using MediatR;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Enums;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Discovery;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.NetworkDiscovery.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;

namespace Ixvalia.Pni.NetworkDiscovery
{
    public class ReadImDataRequestHandler : RequestHandler<ReadImDataRequest>, IPniBackgroundRequestHandler
    {
        private readonly INetworkDiscovery _NetworkDiscovery;
        private readonly IAppSettingManagement _SettingManagement;
        private readonly IIOService _IoService;

        /// <summary>
        /// Kept from Handle so the discovery and IO callbacks, which run later, can send results
        /// through its client context.
        /// </summary>
        public ReadImDataRequest _Request { get; private set; }

        public bool IsPaused { get; private set; } = false;

        public bool IsCancelled { get; private set; } = false;

        /// <summary>
        /// Keyed by MAC address string and handed to the IO bulk handler, so both work on the same
        /// entries; it is cleared at the start and end of each IO phase.
        /// </summary>
        private readonly IDictionary<string, DeviceConfigurationsActionData> _DeviceConfigurationsDataCache;
        /// <summary>
        /// Guards the pending lists and the paused state against discovery callbacks arriving while
        /// Pause, Resume or UpdateIpAddress run.
        /// </summary>
        private readonly object _Lock = new();
        /// <summary>
        /// Static, so one value is shared by every instance; true only from the start of a bulk IO
        /// read until its completion is handled.
        /// </summary>
        private static bool _IsGetIoImDataInprogress;
        /// <summary>
        /// Set once the IO phase finishes; DeviceUpdate then ends the request instead of starting
        /// another IO phase.
        /// </summary>
        private bool _GetIOImDataCompleted;

        /// <summary>
        /// Operations whose device has not reported yet; Resume reissues this list and
        /// UpdateIpAddress edits devices in it.
        /// </summary>
        private List<Tuple<IDiscoveryDevice, ControlOperations>> _PendingOperations;
        /// <summary>
        /// Devices reported as partially read or to be read again, collected for the IO phase;
        /// filled together with _ImDataPendingDevices, so both hold the same devices.
        /// </summary>
        private List<Tuple<IDiscoveryDevice, ControlOperations>> _ImDataPendingOperations;
        private List<IDiscoveryDevice> _ImDataPendingDevices;
        /// <summary>
        /// Identifier of the session now running; replaced by a new GUID on Resume and for the IO
        /// phase, and passed by Pause and Cancel to stop that session.
        /// </summary>
        private string _CurrentOperationsIdentifier;
        /// <summary>
        /// The request's own identifier, under which this handler is added to and removed from the
        /// handlers manager; it does not change after Handle.
        /// </summary>
        private string _OriginalOperationsIdentifier;
        private IRequestHandlersManager? _RequestHandlersManager;
        private IOBulkConfigurationHandler? _IOBulkConfigurationHandler;
        private EventLogger? _Log;
        private PniAppSetting? _AppSettings;

        /// <summary>
        /// Set to true in the constructor and not changed afterwards.
        /// </summary>
        public bool IsBackgroundHandler { get; private set; }

        public ReadImDataRequestHandler(
                                            INetworkDiscovery networkDiscovery,
                                            IIOService ioService,
                                            IRequestHandlersManager requestHandlersManager,
                                            IAppSettingManagement appSettingsService,
                                            ILoggerService loggerService
                                       )
        {
            _NetworkDiscovery = networkDiscovery;
            _IoService = ioService;
            _RequestHandlersManager = requestHandlersManager;
            IsBackgroundHandler = true;
            _SettingManagement = appSettingsService;
            _Log = loggerService.EventLogger.ForClass<ReadImDataRequestHandler>().ForScenario(LogScenario.NetworkManagement);
            // Created once and reused by every IO phase of this instance; GetIoImDataInformation
            // clears it rather than replacing it, since the bulk handler receives this same
            // object.
            _DeviceConfigurationsDataCache = new ConcurrentDictionary<string, DeviceConfigurationsActionData>();
        }

        /// <summary>
        /// Runs synchronously, so exceptions reach the caller. Results reach the client only
        /// through NotifyData.
        /// </summary>
        protected override void Handle(ReadImDataRequest request)
        {
            // Stored first, because SendImReadStatus and the later callbacks read the client
            // context from it.
            _Request = request;

            _AppSettings = new PniAppSetting();
            // Settings are loaded into a fresh object on each request, so IsAdditionalInfoRequired
            // reflects the setting at that time.
            _SettingManagement.GetAppSettings("admin", ref _AppSettings);
            PniImReadData data = request.Data.ToModel<PniImReadData>();
            // Every later log entry carries the request's operations identifier as its session.
            _Log = _Log.ForSession(request.ClientContext.OperationsIdentifier);
            _OriginalOperationsIdentifier = request.ClientContext.OperationsIdentifier;
            _CurrentOperationsIdentifier = request.ClientContext.OperationsIdentifier;
            // Registration is keyed by the original identifier; every completion path removes it
            // again by that same key.
            if (data?.ProcessingType == RequestProcessingType.Background)
            {
                _RequestHandlersManager.AddBackGroundHandler(_OriginalOperationsIdentifier, this);
            }

            // With null data or an empty device list nothing is read and no status is sent.
            if (data != null && data.ScannedDeviceList.Length > 0)
            {
                // When the setting is off, the request completes at once with a success status and
                // nothing is read.
                if (_AppSettings.IsAdditionalInfoRequired)
                {
                    var pendingOperations = new List<Tuple<IDiscoveryDevice, ControlOperations>>();
                    // Both phase flags are reset so this request starts from the discovery phase;
                    // the static in-progress flag is reset for all instances.
                    _IsGetIoImDataInprogress = false;
                    _GetIOImDataCompleted = false;
                    foreach (var device in data.ScannedDeviceList)
                    {
                        // Devices whose IP address is unspecified are skipped and get no result.
                        if (!IpAddressUtility.IsDeviceIpAddressUnspecified(device.IpAddress))
                        {
                            var discoveryDevice = device.GetDiscoveryDevice();
                            // Only Profinet devices are queued; other protocols are passed over
                            // without a message.
                            if (discoveryDevice?.IxvaliaProtocol == IxvaliaProtocolType.Profinet)
                            {
                                // The device is given its bus and IM parameters built from the
                                // scanned ones, each null when the scanned device has none.
                                IDcpDevice newDevice = device.GetDhcpDevice(
                                                        CreateBusParameters(device.PbusParameters),
                                                        CreateImDataParameters(device.ImDataParameters)
                                                        );
                                pendingOperations.Add(new(newDevice, ControlOperations.IMData));

                                _Log?.VerboseEvent(LogScenarioEvent.NetworkManagement,
                                                "Considering IM Dataread for {Device}",
                                                                        device.MacAddress);
                            }
                        }
                    }

                    // With no Profinet device queued, the request is completed at once.
                    if (pendingOperations.Count > 0)
                    {
                        // ToList copies the list, so removals from _PendingOperations leave the
                        // list given to the discovery call untouched.
                        _PendingOperations = pendingOperations.ToList();
                        _ImDataPendingOperations = new List<Tuple<IDiscoveryDevice, ControlOperations>>();
                        _ImDataPendingDevices = new List<IDiscoveryDevice>();
                        ExecuteOperations(pendingOperations, _Request.ClientContext.OperationsIdentifier.ToString());
                    }
                    else
                    {
                        // In both early-exit paths the handler is removed before the completion
                        // status is sent.
                        _RequestHandlersManager.RemoveHandler(_OriginalOperationsIdentifier);
                        SendImReadStatus("ImDataReadCompleted", "The read Im data is completed", Core.Model.Status.Success);
                    }
                }
                else
                {
                    _Log?.InfoEvent(LogScenarioEvent.ReadImDataCompleted,
                                        "Additional info not enabled");
                    _RequestHandlersManager.RemoveHandler(_OriginalOperationsIdentifier);
                    SendImReadStatus("ImDataReadCompleted", "Fetch additional info not enabled.", Core.Model.Status.Success);
                }
            }
        }

        /// <summary>
        /// Starts one discovery pass over the given operations; Handle uses it for the first pass
        /// and Resume for what is left, each time under the given identifier.
        /// </summary>
        private void ExecuteOperations(
                                        List<Tuple<IDiscoveryDevice, ControlOperations>> operations,
                                        string operationsIdentifier
                                      )
        {
            // The scan interface is looked up on each call, including each Resume.
            var scaninterface = CommonUtility.GetSelectedScanInterfaceAndCheckL2Protocols(_Request, _SettingManagement, _NetworkDiscovery, true);
            _Log?.InfoEvent(LogScenarioEvent.ReadImDataStarted,
                                            "for {Count} devices",
                                            operations?.Count);
            // The in-progress status goes out before the read starts, so the client sees it ahead
            // of any device result.
            SendImReadStatus("ImDataReadInProgress", "The read Im data is in progress", Core.Model.Status.ScanStarted);
            // Every status from the discovery, per device and overall, arrives in DeviceUpdate.
            ReadImDataDelegate onFinishDelegate = new(DeviceUpdate);

            _NetworkDiscovery.DoImReadOperations(scaninterface, onFinishDelegate, operations, operationsIdentifier);
        }

        /// <summary>
        /// Second phase: reads IM data for the collected devices through the IO layer instead of
        /// the discovery, reporting into DeviceUpdate just as the first phase does.
        /// </summary>
        private void GetIoImDataInformation(
                                              IList<IDiscoveryDevice> discoveryDevices,
                                              string operationsIdentifier
                                           )
        {
            _Log = _Log?.ForScenario(LogScenario.NetworkManagement);

            // A handler left from an earlier IO phase is detached first, so its completion event
            // can no longer reach this instance.
            if (_IOBulkConfigurationHandler != null)
            {
                _IOBulkConfigurationHandler.DeviceConfigurationManager.AllOperationsCompleted -= IODeviceConfigurationManager_OperationsCompleted;
                _IOBulkConfigurationHandler.DeviceConfigurationManager = null;
                _IOBulkConfigurationHandler = null;
            }

            // The cache is shared with the new handler below, so it is emptied before that handler
            // is built.
            _DeviceConfigurationsDataCache.Clear();
            _IsGetIoImDataInprogress = false;
            // A read action at normal type and lowest value priority, marked as background and not
            // as a scan; DeviceUpdate is its result callback and the shared cache holds its device
            // data.
            _IOBulkConfigurationHandler = new IOBulkConfigurationHandler(
                                                                            _IoService,
                                                                            DeviceUpdate,
                                                                            null,
                                                                            IOActionType.Read,
                                                                            (RequestPriorityType.Normal,
                                                                                RequestPriorityValue.Lowest),
                                                                            _DeviceConfigurationsDataCache,
                                                                            _Log,
                                                                            operationsIdentifier,
                                                                            isScanOperation: false,
                                                                            isBackgroundOperation: true
                                                                        );

            foreach (var device in discoveryDevices)
            {
                var deviceConfigurations = new DeviceConfigurationsActionData();

                deviceConfigurations.CurrentDeviceData = device.GetModel().Clone();
                deviceConfigurations.NewConfigurationData = device.GetModel();

                // Keyed by MAC string, so a device listed twice is added and queued for the IO
                // read only once.
                if (!_DeviceConfigurationsDataCache.Keys.Contains(device.MacAddress.ToString()))
                {
                    _Log?.VerboseEvent(LogScenarioEvent.NetworkManagement,
                                        "Adding {Device} for fetching Im Data",
                                        device.MacAddress);
                    _DeviceConfigurationsDataCache.Add(device.MacAddress.ToString(), deviceConfigurations);

                    // The current data and a clone of it go in with the IOReadIm operation;
                    // whether any IO action is needed is decided by the handler and shows in
                    // IOActionsNeeded.
                    _IOBulkConfigurationHandler.CheckAndAddIOLayerActionNeededDevice(
                                                                        deviceConfigurations.CurrentDeviceData,
                                                                        deviceConfigurations.CurrentDeviceData.Clone(),
                                                                        Core.Interfaces.Enums.Operations.IOReadIm
                                                                    );
                }
            }

            // If no device needs an IO action or the IO layer is not initialized, the phase
            // completes at once through the same path as a finished read.
            if (_IOBulkConfigurationHandler.IOActionsNeeded && _IoService.IsIOLayerInitialized)
            {
                // When reached from DeviceUpdate this four-second wait happens while _Lock is
                // held, so Pause, Resume and other callbacks wait as well.
                Thread.Sleep(4000);
                _Log?.InfoEvent(LogScenarioEvent.ReadImDataStarted,
                                "for {Count} devices",
                                _DeviceConfigurationsDataCache.Count);

                // Subscribed before Execute, so a completion raised during Execute is still
                // handled.
                _IOBulkConfigurationHandler.DeviceConfigurationManager.AllOperationsCompleted += IODeviceConfigurationManager_OperationsCompleted;
                _IOBulkConfigurationHandler.Execute();
                // Set after Execute returns; while true, a further overall completion in
                // DeviceUpdate does not start another IO phase.
                _IsGetIoImDataInprogress = true;
            }
            else
            {
                // Called directly on the current thread; it takes _Lock again through
                // DeviceUpdate, which a C# lock allows for the thread already holding it.
                IODeviceConfigurationManager_OperationsCompleted();
            }
        }

        /// <summary>
        /// Ends the IO phase: clears its state, marks it complete and feeds a final
        /// ReadImDataCompleted into DeviceUpdate so the client gets the completion status.
        /// </summary>
        private void IODeviceConfigurationManager_OperationsCompleted()
        {
            // While paused or cancelled the completion is dropped, the event stays subscribed and
            // the phase flags keep their values.
            if (IsPaused || IsCancelled)
            {
                _Log?.VerboseEvent(LogScenarioEvent.NetworkManagement,
                                    "In Paused state: Ignoring Im Data Finish");
                return;
            }
            _RequestHandlersManager?.RemoveHandler(_OriginalOperationsIdentifier);
            _Log.DebugEvent(LogScenarioEvent.NetworkManagement, "Im Data Fetch IO Operations completed");
            // Detached so a later completion of this manager does not run this method again.
            _IOBulkConfigurationHandler.DeviceConfigurationManager.AllOperationsCompleted -= IODeviceConfigurationManager_OperationsCompleted;
            _IOBulkConfigurationHandler.DeviceConfigurationManager = null;

            _Log.InfoEvent(LogScenarioEvent.ReadImDataCompleted, string.Empty);
            _DeviceConfigurationsDataCache.Clear();
            _IsGetIoImDataInprogress = false;
            // With this set, DeviceUpdate skips the IO-phase branch and sends ImDataReadCompleted.
            // Example: two retry devices are read, this method runs, the flag is true, so the
            // first check in the ReadImDataCompleted branch fails and the second passes.
            _GetIOImDataCompleted = true;
            // The device is null, so no per-device handling or pending removal runs.
            DeviceUpdate(OverallStatus.ReadImDataCompleted, null, string.Empty, string.Empty);
        }

        /// <summary>
        /// Maps the scanned bus parameters to PbusParameters, casting BusProfile and
        /// TransmissionRate to byte; null in gives null out.
        /// </summary>
        private PbusParameters CreateBusParameters(BusParameters busParam)
        {
            if (busParam != null)
            {
                return new PbusParameters((byte)busParam.BusProfile,
                                            busParam.Address,
                                            (byte)busParam.TransmissionRate,
                                            busParam.Tsl,
                                            busParam.TsdrMin,
                                            busParam.TsdrMax,
                                            busParam.Tqui,
                                            busParam.Tset,
                                            busParam.Ttr,
                                            busParam.GapFactor,
                                            busParam.HighestAddress,
                                            busParam.RetryLimit);
            }

            return null;
        }

        /// <summary>
        /// Copies seven fields into a new instance, so the device does not hold the request's
        /// object; null in gives null out.
        /// </summary>
        private ImDataParameters
            CreateImDataParameters(ImDataParameters deviceImDataParameters)
        {
            if (deviceImDataParameters != null)
            {
                return new ImDataParameters
                {
                    AdditionalInfo = deviceImDataParameters.AdditionalInfo,
                    FirmwareVersion = deviceImDataParameters.FirmwareVersion,
                    InstallationDate = deviceImDataParameters.InstallationDate,
                    LocationIdentifier = deviceImDataParameters.LocationIdentifier,
                    OrderId = deviceImDataParameters.OrderId,
                    PlantDesignation = deviceImDataParameters.PlantDesignation,
                    SerialNumber = deviceImDataParameters.SerialNumber
                };
            }

            return null;
        }

        /// <summary>
        /// Single callback for both phases, serialised by _Lock. Example: A completes, B is partial
        /// and C must repeat; A goes to the client, B and C go to the retry lists, the overall
        /// completion finds two retry devices and starts the IO phase for them under a new
        /// identifier, and that phase's completion re-enters here and sends the final status.
        /// </summary>
        private void DeviceUpdate(OverallStatus status, IDiscoveryDevice device, string channel, string description)
        {
            lock (_Lock)
            {
                // Callbacks arriving while paused or cancelled are dropped; devices still in
                // _PendingOperations are read again on Resume.
                if (IsPaused || IsCancelled)
                {
                    return;
                }
                bool isFinished = false;

                if (status == OverallStatus.ReadImDataCompleted)
                {
                    _Log?.InfoEvent(LogScenarioEvent.ReadImDataCompleted, string.Empty);

                    // Remove the finished operation from pending operations collections
                    _PendingOperations.Clear();
                    // The handler is removed at each overall completion, including the one that
                    // starts the IO phase.
                    _RequestHandlersManager.RemoveHandler(_OriginalOperationsIdentifier);
                    // Taken only on the first overall completion, when no IO phase is running or
                    // finished.
                    if (!_IsGetIoImDataInprogress && !_GetIOImDataCompleted)
                    {
                        if (_ImDataPendingOperations.Count > 0)
                        {
                            // _PendingOperations now holds the retry devices, so a Resume during
                            // the IO phase reissues them.
                            _PendingOperations = _ImDataPendingOperations.ToList();
                            // Pause and Cancel pass this new identifier from now on.
                            _CurrentOperationsIdentifier = Guid.NewGuid().ToString();
                            GetIoImDataInformation(_ImDataPendingDevices, _CurrentOperationsIdentifier);
                            // Returns without a status; the final one comes when the IO phase
                            // completes.
                            return;
                        }

                    }

                    // Completes when nothing was collected for retry or the IO phase has finished;
                    // while an IO phase is still running neither holds and nothing is sent.
                    if (_ImDataPendingDevices.Count == 0 || _GetIOImDataCompleted)
                    {
                        // Finish the whole operation
                        SendImReadStatus("ImDataReadCompleted", "The read Im data is completed", Core.Model.Status.Success);
                        return;
                    }
                }
                else if (status == OverallStatus.ReadImDataPartially)
                {
                    isFinished = true;
                    // The client gets this device's data only if some IM info was read; either way
                    // the device is queued for the IO phase.
                    if (device is IDcpDevice imDataDevice && imDataDevice?.ImDataInfo != null)
                    {
                        _Request.ClientContext.NotifyData(device.GetModel().ToTransferObjectData(), 1, false);
                        _Log?.InfoEvent(LogScenarioEvent.ReadImDataCompletedForDevice,
                                        "for {MacAddress}",
                                        device?.MacAddress);
                        _Log?.DebugEvent(LogScenarioEvent.NetworkManagement,
                                        "IM Data for Device {MacAddress}, MLFB: {OrderId}, FwVersion: {FirmwareVersion}",
                                        device?.MacAddress,
                                        imDataDevice.ImDataInfo.OrderId.Item2,
                                        imDataDevice.ImDataInfo.FirmwareVersion.Item2);
                    }

                    // Tuple equality compares the device and the operation with Equals, so a
                    // device already queued is not added again.
                    if (!_ImDataPendingOperations.Contains(new(device, ControlOperations.IMData)))
                    {
                        _ImDataPendingOperations.Add(new(device, ControlOperations.IMData));
                        _ImDataPendingDevices.Add(device);
                    }
                }
                else if (status == OverallStatus.RepeatReadImData)
                {
                    isFinished = true;
                    if (!_ImDataPendingOperations.Contains(new(device, ControlOperations.IMData)))
                    {
                        _ImDataPendingOperations.Add(new(device, ControlOperations.IMData));
                        _ImDataPendingDevices.Add(device);
                    }
                }
                else if (status == OverallStatus.ReadImDataCompletedforDevice)
                {
                    // A fully read device goes straight to the client and is not queued for retry.
                    isFinished = true;
                    _Request.ClientContext.NotifyData(device.GetModel().ToTransferObjectData(), 1, false);
                    _Log?.InfoEvent(LogScenarioEvent.ReadImDataCompletedForDevice,
                                    "for {MacAddress}",
                                    device?.MacAddress);
                    _Log?.DebugEvent(LogScenarioEvent.NetworkManagement,
                                        "IM Data for Device {MacAddress}, MLFB: {OrderId}, FwVersion: {FirmwareVersion}",
                                        device?.MacAddress,
                                        (device as IDcpDevice)?.ImDataInfo?.OrderId.Item2,
                                        (device as IDcpDevice)?.ImDataInfo?.FirmwareVersion.Item2);
                    _Log?.VerboseEvent(LogScenarioEvent.NetworkManagement,
                                        "Device {MacAddress},  Pbus Parameters - Is Initialized: {IsPBusParameterInitialized}",
                                        device?.MacAddress,
                                        (device as IDcpDevice)?.PbusParameters?.IsInitialized);
                    _Log?.VerboseEvent(LogScenarioEvent.NetworkManagement,
                                        "Device {MacAddress},  Selected DHCP mode: {DhcpSelectedOption}, Client ID: {ClientId}",
                                        device?.MacAddress,
                                        device?.GetModel().DhcpSelectedOption,
                                        device?.GetModel().ClientId);
                }

                // Partial, repeat and per-device completions all take the device out of
                // _PendingOperations, so a Resume re-reads only devices that never reported.
                if (device != null && isFinished)
                {
                    CompletePendingOperations(device?.MacAddress.ToString());
                }
                _Log?.VerboseEvent(LogScenarioEvent.NetworkManagement,
                                    "IM Data status for Device {Device} with IP {IP Address} is {Status}",
                                    device?.MacAddress,
                                    device?.IpAddress,
                                    status.ToString());

            }
        }

        /// <summary>
        /// Removes the first pending operation whose device MAC string matches; called under _Lock
        /// from DeviceUpdate, and does nothing once cancelled or when nothing matches.
        /// </summary>
        private void CompletePendingOperations(string deviceMacAddress)
        {
            if (IsCancelled)
            {
                return;
            }
            var operationData = _PendingOperations.Where(x => x.Item1.MacAddress.ToString().Equals(deviceMacAddress))?.ToList();
            if (operationData?.Count > 0)
            {
                _Log?.DebugEvent(LogScenarioEvent.NetworkManagement,
                                                "Removing {Device} from IM Data Pending List",
                                                deviceMacAddress);
                _PendingOperations.Remove(operationData[0]);
            }
        }

        /// <summary>
        /// Wraps a status name, text and type in a PniStatus and sends it through the stored
        /// request's client context.
        /// </summary>
        private void SendImReadStatus(string status, string description, Core.Model.Status type)
        {
            PniStatus message = CommonUtility.CreateMessage(status, description, type);
            _Request.ClientContext.NotifyData(message.ToTransferObjectData(), 100, false);
        }

        /// <summary>
        /// Changes the IP address of a still-pending device in place, matched by MAC string, so the
        /// next discovery pass, such as a Resume, uses the new address; ignored after Cancel or
        /// when the device is not pending.
        /// </summary>
        public void UpdateIpAddress(PhysicalAddress macAddress, IPAddress ipAddress)
        {
            if (IsCancelled)
            {
                return;
            }

            lock (_Lock)
            {
                // Null-conditional, since _PendingOperations is only set once Handle has queued
                // operations.
                var operationData = _PendingOperations?.Where(x => x.Item1.MacAddress.ToString().Equals(macAddress.ToString()))?.ToList();
                if (operationData?.Count > 0)
                {
                    _Log?.DebugEvent(LogScenarioEvent.NetworkManagement,
                                                "Updating IpAddress from {Old} to {New} for {Device} from IM Data Pending List",
                                                operationData[0].Item1.IpAddress,
                                                ipAddress,
                                                macAddress);
                    // Only the first match is changed.
                    operationData[0].Item1.IpAddress = ipAddress;
                }
            }
        }

        public void Pause()
        {
            if (IsCancelled)
            {
                return;
            }

            lock (_Lock)
            {
                _Log?.InfoEvent(LogScenarioEvent.Paused,
                                            "of IM data for {Count} Pending Devices",
                                            _PendingOperations?.Count);

                // Set before the session is cancelled, so any callback the cancellation triggers
                // is dropped by DeviceUpdate, whether it runs on this thread or waits for _Lock.
                IsPaused = true;

                _NetworkDiscovery.CancelOperationsSession(_CurrentOperationsIdentifier);
            }
        }

        public void Resume()
        {
            lock (_Lock)
            {
                // Ignored unless paused, and always after Cancel.
                if (IsPaused && !IsCancelled)
                {
                    if (_PendingOperations?.Count > 0)
                    {
                        // A fresh identifier, so the cancelled session's identifier is not reused.
                        _CurrentOperationsIdentifier = Guid.NewGuid().ToString();

                        _Log?.InfoEvent(LogScenarioEvent.Resumed,
                                                    "of IM data for {Count} Pending Devices",
                                                    _PendingOperations?.Count);

                        ExecuteOperations(_PendingOperations, _CurrentOperationsIdentifier);
                    }

                    // With nothing pending only the flag is cleared and no status is sent.
                    IsPaused = false;
                }
            }
        }

        /// <summary>
        /// Marks the request cancelled and stops the current session; from then on callbacks,
        /// Pause, Resume, UpdateIpAddress and pending removals all return without acting.
        /// </summary>
        public void Cancel()
        {
            _Log?.InfoEvent(LogScenarioEvent.Cancelled,
                                        "of System data for {Count} Pending Devices",
                                        _PendingOperations?.Count);

            IsCancelled = true;
            _NetworkDiscovery.CancelOperationsSession(_CurrentOperationsIdentifier);
        }
    }
}
