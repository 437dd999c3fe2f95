/*
 * Plans and runs per-device "Layer 3" IO configuration for a bulk discovery or configuration run,
 * and turns the IO layer's results into status callbacks. CheckAndAddIOLayerActionNeededDevice is
 * called per device. It moves the operations this layer handles, based on the scan protocol, from
 * the caller's list into a per-MAC entry. Execute then dispatches every entry to the bulk
 * operations manager. Entries whose work depends on a pending IP change are held back until
 * ExecuteIpAddressDependentOperations releases them. The manager reports back through
 * IOActionResultHandler and SingleDeviceOperationComplete, which update the shared configuration
 * cache and invoke the caller's result delegate.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.NetworkDiscovery.Utils;
using Ixvalia.Pni.Utilities;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Enums;
using System.Threading.Tasks;

namespace Ixvalia.Pni.NetworkDiscovery
{
    /// <summary>
    /// Holds one run's pending device entries and callbacks; create one per operation session,
    /// since the manager subscription and logger scope are bound to the identifier and flags passed
    /// in.
    /// </summary>
    public class IOBulkConfigurationHandler
    {
        #region Constructor

        public IOBulkConfigurationHandler(IIOService ioService,
            Action<OverallStatus, IDiscoveryDevice, string, string> actionResultStausHandler,
            Action<DeviceScanData,Operations,OperationStatus,bool> statusHandler,
            IOActionType ioActionType,
            (RequestPriorityType, RequestPriorityValue) priorityData,
            IDictionary<string, DeviceConfigurationsActionData> deviceConfigurationDataCache,
            EventLogger logger,string operationsIdentifier, bool isScanOperation = false,bool isBackgroundOperation = false)
        {
            _IOService = ioService;
            _IOActionType = ioActionType;
            _PriorityData = priorityData;
            _ActionResultStatusHandler = actionResultStausHandler;

            _StatusHandler = statusHandler;

            _ExecutionStarted = false;

            _DeviceDataForIOActions = new ConcurrentDictionary<string, IOActionDeviceData>();

            // The manager is created with IOActionResultHandler as its result callback, so every
            // per-action result reaches this instance; the completion event subscription below
            // must happen before Execute dispatches anything.
            _DeviceConfigurationManager = _IOService.GetDevicesConfigurationManager(IOActionResultHandler);
            _DeviceConfigurationManager.SingleOperationCompleted += SingleDeviceOperationComplete;
            _DeviceConfigurationManager.IsBackGroundOperation = isBackgroundOperation;
            _DeviceConfigurationManager.IsScanOperation = isScanOperation;

            _DeviceConfigurationsDataCache = deviceConfigurationDataCache;

            // The logger is scoped by session first, then by exactly one scenario: the scan flag
            // wins over the background flag, which wins over the action type, so a scan that is
            // also marked background logs as a scan.
            _Log = logger?.ForClass<IOBulkConfigurationHandler>().ForSession(operationsIdentifier);

            if (isScanOperation)
            {
                _Log = _Log?.ForScenario(LogScenario.IODiscoveryWithConfigurationOrConnect);
            }
            else if (isBackgroundOperation)
            {
                _Log = _Log?.ForScenario(LogScenario.IOPeriodicScan);
            }
            else if (ioActionType.Equals(IOActionType.Getter))
            {
                _Log = _Log?.ForScenario(LogScenario.IOConfigurationAfterGetting);
            }
            else
            {
                _Log = _Log?.ForScenario(LogScenario.IOConfigurationWithDriveDevice);
            }
            _OperationsIdentifier = operationsIdentifier;
        }

        #endregion

        #region Properties

        public IIOBulkOperationsManager DeviceConfigurationManager
        {
            get => _DeviceConfigurationManager;
            // Assigning null detaches SingleDeviceOperationComplete from the current manager
            // before dropping it; a non-null assignment only replaces the reference and adds no
            // subscription.
            set
            {
                if (value is null)
                {
                    _DeviceConfigurationManager.SingleOperationCompleted -= SingleDeviceOperationComplete;
                }
                _DeviceConfigurationManager = value;
            }
        }
        
        /// <summary>
        /// True once at least one device entry has been queued by
        /// CheckAndAddIOLayerActionNeededDevice; a null dictionary also yields false through the
        /// null-conditional comparison.
        /// </summary>
        public bool IOActionsNeeded
        {
            get
            {
                if (_DeviceDataForIOActions?.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }
        
        #endregion

        #region Methods

        /// <summary>
        /// Splits operationList into the part this layer runs (toConsider) and the rest, which
        /// stays in operationList for the caller because it is passed by value and only modified
        /// locally. Returns true when the device is LLDP-scanned or when nothing is left over.
        /// Example: an Rpc device with GetImData | GetDhcpParameters | PortStatusGetAccess has the
        /// port status flag dropped. GetImData is moved by the protocol list and GetDhcpParameters
        /// by the common list. The leftover list becomes Invalid, so the method returns true.
        /// </summary>
        public bool CheckAndAddIOLayerActionNeededDevice(DeviceScanData deviceData,DeviceScanData oldDeviceData,Operations operationList)
        {
            var toConsider = Operations.Invalid;
            bool isHandled = false;

            // LLDP devices take the whole remaining list here, minus port status and port
            // mirroring access. operationList itself is not reduced in this branch, so isHandled
            // is forced to true instead of relying on the leftover check below.
            if (deviceData.ScanProtocol.Equals(Discovery.Interfaces.Enums.IxvaliaProtocolType.LLrpIxvalia.FirstName(),
                StringComparison.InvariantCultureIgnoreCase))
            {
                isHandled = true;
                toConsider = operationList;
                //Remove Port Status
                var operationToRemove = Operations.PortStatusSetAccess | Operations.PortStatusGetAccess | Operations.PortMirroringSetAccess;
                IOActionsUtility.RemoveOperation(ref toConsider, operationToRemove);
            }

            if (deviceData.ScanProtocol.Equals(Discovery.Interfaces.Enums.IxvaliaProtocolType.RpcIxvalia.FirstName(),
                StringComparison.InvariantCultureIgnoreCase)
                || deviceData.ScanProtocol.Equals(Discovery.Interfaces.Enums.IxvaliaProtocolType.WsIxvalia.FirstName(),
                StringComparison.InvariantCultureIgnoreCase)
                || deviceData.ScanProtocol.Equals(Discovery.Interfaces.Enums.IxvaliaProtocolType.WssIxvalia.FirstName(),
                StringComparison.InvariantCultureIgnoreCase))
            {
                var operationsToConsider = new List<Operations>()
                {
                    Operations.IPv4BasicSettingsSetAddress,
                    Operations.GetSystemDataDaylightSavingsTimeNtpServerAndSnmp,
                    Operations.GetImData,
                    Operations.GetIPv4BasicSettings
                };
                // For Rpc, Ws and Wss devices the port status flags are removed from the list
                // outright rather than moved, so neither this layer nor the caller sees them
                // afterwards.
                IOActionsUtility.RemoveOperation(ref operationList, Operations.PortStatusSetAccess | Operations.PortStatusGetAccess);
                ConsiderOperationsForIoLayer(operationsToConsider, ref operationList, ref toConsider);
            }

            if (deviceData.ScanProtocol.Equals(Discovery.Interfaces.Enums.IxvaliaProtocolType.OpcUa.FirstName(),
                StringComparison.InvariantCultureIgnoreCase))
            {
                var operationsToConsider = new List<Operations>()
                {
                    Operations.ReadImData
                };
                ConsiderOperationsForIoLayer(operationsToConsider, ref operationList,ref toConsider);
            }
            
            // These five operations are taken over for every protocol, including ones matching
            // none of the branches above.
            var operationsToConsider1 = new List<Operations>()
            {
                Operations.GetAvailableInterfaces,
                Operations.GetMultiFieldConfigurations,
                Operations.GetBackplaneLldp,
                Operations.GetPLNetConfig,
                Operations.GetDhcpParameters
            };

            ConsiderOperationsForIoLayer(operationsToConsider1, ref operationList, ref toConsider);

            _Log?.DebugEvent(LogScenarioEvent.One,
                "{Operations} actions considering for {Device} in Layer 3"
                , toConsider.ToString(),
                deviceData.MacAddress.ToString());
            
            // Invalid serves as the empty operation set throughout, so this skips devices with
            // nothing for this layer.
            if (!toConsider.Equals(Operations.Invalid))
            {
                // A setter run cannot reach a device without a usable IP address, so its
                // operations are reported as final successes instead of being queued.
                if (IpAddressUtility.IsDeviceIpAddressUnspecified(deviceData.IpAddress) && _IOActionType.Equals(IOActionType.Setter))
                {
                    NotifyOperationsStatus(toConsider.GetList(), deviceData, OperationStatus.Success, false);
                }
                else
                {
                    AddDevicesDataForIoActions(deviceData, oldDeviceData, toConsider, operationList, _OperationsIdentifier);
                }
            }
            // Only an empty leftover list marks the device as handled; any remaining operation
            // leaves the result as computed above.
            if(operationList.Equals(Operations.Invalid))
            {
                isHandled = true;
            }
            return isHandled;
        }

        /// <summary>
        /// Does nothing until the IO layer is initialized, and does nothing on repeated calls
        /// beyond re-dispatching the same entries. _ExecutionStarted is set only after all entries
        /// have been passed to the manager, and only if there was at least one entry.
        /// </summary>
        public void Execute()
        {
            if (!_IOService.IsIOLayerInitialized)
            {
                return;
            }

            if (_DeviceDataForIOActions?.Count > 0)
            {
                // The count logged comes from the shared configuration cache, not from the number
                // of entries dispatched below.
                _Log?.InfoEvent(LogScenarioEvent.FiftySeven,"for {Number} of devices",_DeviceConfigurationsDataCache?.Count);
                foreach (var ioActionDeviceData in _DeviceDataForIOActions)
                {
                    _Log?.DebugEvent(LogScenarioEvent.One,"Starting Layer 3 OPerations for {Device}",ioActionDeviceData.Value.CurrentDeviceData.MacAddress.ToString());
                    PerformIOActionOnDevice(ioActionDeviceData.Value);
                }
                lock (_Lock)
                {
                    _ExecutionStarted = true;
                }
            }
        }

        /// <summary>
        /// Releases the held-back operations of one device after its IP change has been attempted.
        /// It first polls _ExecutionStarted up to 100 times at 200 ms, about 20 seconds, so Execute
        /// has dispatched the entries. After that it proceeds even if the flag never became true.
        /// </summary>
        public async void ExecuteIpAddressDependentOperations(string deviceIdentifier, bool ipConfigurationSuccess)
        {
            if (_IOService.IsIOLayerInitialized)
            {
                for (int i = 0; i < 100; i++)
                {
                    if (_ExecutionStarted)
                    {
                        break;
                    }
                    await Task.Delay(200).ConfigureAwait(false);
                }
                // Matches on the MAC of the stored device data, case-insensitively, and only among
                // entries still flagged as IP-dependent, so a second call for the same device
                // finds nothing.
                var devices =
                    _DeviceDataForIOActions.Where(x =>
                        x.Value.IpAddressDependent.Equals(true) &&
                        x.Value.CurrentDeviceData.MacAddress.ToString()
                            .Equals(deviceIdentifier, StringComparison.InvariantCultureIgnoreCase)).ToList();
                if (devices.Count > 0)
                {
                    var device = devices[0];
                    var ioDevicceActionData = device.Value;
                    if (ipConfigurationSuccess)
                    {
                        _Log?.InfoEvent(LogScenarioEvent.FortyThree, "{Time} seconds for {Device}",new object[] {30, ioDevicceActionData.CurrentDeviceData.MacAddress.ToString()});
                        // After a successful IP change the device is given 30 seconds (30000 ms,
                        // matching the 30 logged above) before the pending work is started.
                        await Task.Delay(30000).ConfigureAwait(false);
                    }
                    _Log?.InfoEvent(LogScenarioEvent.FortyFour, "for {Device}",
                        ioDevicceActionData.CurrentDeviceData.MacAddress.ToString());
                    // The flag is cleared before the pending call so later lookups no longer treat
                    // this entry as waiting.
                    ioDevicceActionData.IpAddressDependent = false;
                    try
                    {
                        // _Lock is static, so this serializes the pending calls of every handler
                        // instance in the process, not just this one.
                        lock (_Lock)
                        {
                            // When the IP change failed, the device's operations are reported as
                            // final successes, and the manager is still told to run the pending
                            // configuration, with the failure passed through.
                            if (!ipConfigurationSuccess)
                            {
                                NotifyOperationsStatus(ioDevicceActionData.OperationsOnDevice.GetList(),
                                    ioDevicceActionData.CurrentDeviceData, OperationStatus.Success, false);
                            }
                            _DeviceConfigurationManager?.PerformPendingDeviceConfigurationAsync(
                                ioDevicceActionData.CurrentDeviceData.IpAddress.ToString(),
                                ioDevicceActionData.CurrentDeviceData.MacAddress.ToString(), ipConfigurationSuccess);
                        }
                    }
                    catch (Exception ex)
                    {
                        _Log?.ErrorEvent(LogScenarioEvent.FortyNine, "Error while executing Ip Change dependent operations {Exception}", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Moves each listed operation that is present in operationList into
        /// operationListToConsider and removes it from operationList, so an operation is never
        /// claimed twice by successive calls. Listed operations absent from operationList are
        /// ignored.
        /// </summary>
        private void ConsiderOperationsForIoLayer(IList<Operations> deviceOperations,
            ref Operations operationList, ref Operations operationListToConsider)
        {
            foreach (var deviceOperation in deviceOperations)
            {
                if (operationList.HasFlag(deviceOperation))
                {
                    _Log?.VerboseEvent(LogScenarioEvent.One, "Considering {Operation} for Layer3",
                        deviceOperation.ToString());
                    operationListToConsider |= deviceOperation;
                    //Remove Operation
                    IOActionsUtility.RemoveOperation(ref operationList, deviceOperation);
                }
            }
        }

        /// <summary>
        /// Invokes the status delegate once per operation with the same status. Every call shown
        /// passes false, marking these reports as final rather than intermediate.
        /// </summary>
        private void NotifyOperationsStatus(IList<Operations> toSkipOperations, DeviceScanData device,OperationStatus status, bool isIntermediateResponse = true)
        {
            foreach (var toSkipOperation in toSkipOperations)
            {
                _Log?.DebugEvent(LogScenarioEvent.One,"Skipping {Operation} of {Device}",toSkipOperation, device?.MacAddress.ToString());
                _StatusHandler?.Invoke(device, toSkipOperation, status, isIntermediateResponse);
            }
        }

        /// <summary>
        /// Builds the queued entry for one device, keyed by the MAC of the new scan data. The
        /// configuration is loaded from the new data, while CurrentDeviceData keeps the old data.
        /// The underlying ConcurrentDictionary throws on a duplicate key through the IDictionary
        /// Add, so a device can be queued only once per handler.
        /// </summary>
        private void AddDevicesDataForIoActions(DeviceScanData deviceData, DeviceScanData oldDeviceData,Operations operationListToConsider,Operations allOperationsOnDevice,
            string operationsIdentifier)
        {
            PniConfigurationData configurationData = new PniConfigurationData().Load(deviceData);
            // Captured before validation so that it reflects whether this layer was asked to set
            // the IP address, even if validation later changes the set.
            var considerIpConfiguration =
                operationListToConsider.HasFlag(Operations.IPv4BasicSettingsSetAddress);
            IOActionsUtility.ValidateOperationsToConsider(deviceData,ref operationListToConsider);
            if (operationListToConsider.Equals(Operations.Invalid))
            {
                return;
            }

            // An entry depends on the IP change when the IP setting was left for another layer but
            // is still requested for the device. Example: an OpcUa device requesting ReadImData
            // and IPv4BasicSettingsSetAddress moves only ReadImData here, so the entry is held
            // back until the IP change finishes.
            var isIpConfigDependent =
                !considerIpConfiguration && allOperationsOnDevice.HasFlag(Operations.IPv4BasicSettingsSetAddress);
            IOActionDeviceData ioActionDeviceData = new IOActionDeviceData()
            {
                OperationsIdentifier = operationsIdentifier,
                IpAddressDependent = isIpConfigDependent,
                OperationsOnDevice = operationListToConsider,
                CurrentDeviceData = oldDeviceData,
                ConfigurationData = configurationData
            };

            _Log?.DebugEvent(LogScenarioEvent.One, "Adding {Device} for Layer3 with IpDependecy: {IpDependent}",
                oldDeviceData.MacAddress.ToString(), isIpConfigDependent);
            _DeviceDataForIOActions.Add(deviceData.MacAddress.ToString(), ioActionDeviceData);
        }

        private void PerformIOActionOnDevice(IOActionDeviceData ioDeviceActionData)
        {
            if (ioDeviceActionData is null)
            {
                return;
            }

            // Xnet500 is the fallback. Only LLDP maps to SCALANCE, and only Rpc, Ws and Wss map to
            // S7, so OPC UA keeps the fallback.
            OSType osType = OSType.Xnet500;
            if (ioDeviceActionData.CurrentDeviceData.ScanProtocol.Equals(Discovery.Interfaces.Enums.IxvaliaProtocolType.LLrpIxvalia.FirstName(),
                StringComparison.InvariantCultureIgnoreCase))
            {
                osType = OSType.SCALANCE;
            }
            else if (ioDeviceActionData.CurrentDeviceData.ScanProtocol.Equals(Discovery.Interfaces.Enums.IxvaliaProtocolType.RpcIxvalia.FirstName(),
                         StringComparison.InvariantCultureIgnoreCase)
                     || ioDeviceActionData.CurrentDeviceData.ScanProtocol.Equals(Discovery.Interfaces.Enums.IxvaliaProtocolType.WsIxvalia.FirstName(),StringComparison.InvariantCultureIgnoreCase)
                     || ioDeviceActionData.CurrentDeviceData.ScanProtocol.Equals(Discovery.Interfaces.Enums.IxvaliaProtocolType.WssIxvalia.FirstName(),StringComparison.InvariantCultureIgnoreCase))
            {
                osType = OSType.S7;
            }
            // LoadActions splits the entry's operations into dispatchable actions and those not
            // applicable to the chosen OS type. The latter are reported below as final successes
            // whether or not anything is dispatched.
            var actionData = IOActionsUtility.LoadActions(ioDeviceActionData.OperationsOnDevice,
                ioDeviceActionData.ConfigurationData,osType, out var notApplicableOperations);
            if (actionData is not null && actionData.Count > 0)
            {
                string ipAddress = ioDeviceActionData.CurrentDeviceData.IpAddress.ToString();
                string macAddress = ioDeviceActionData.CurrentDeviceData.MacAddress.ToString();
                _Log?.DebugEvent(LogScenarioEvent.One,"Starting Layer3 operations for device {Device} with IP: {IpAddress}, OS: {OSType}",macAddress,ipAddress,osType);
                // The final argument is the negated IP-dependency flag. Dependent entries are
                // later completed through PerformPendingDeviceConfigurationAsync in
                // ExecuteIpAddressDependentOperations.
                _DeviceConfigurationManager?.PerformDeviceConfigurationAsync(
                    ioDeviceActionData.CurrentDeviceData.IpAddress.ToString(),
                    ioDeviceActionData.CurrentDeviceData.MacAddress.ToString(), _OperationsIdentifier, actionData, _PriorityData,
                    osType,ioDeviceActionData.CurrentDeviceData.DeviceFamily,_IOActionType, !ioDeviceActionData.IpAddressDependent);
            }

            // Operation Success Notification 
            if(!notApplicableOperations.Equals(Operations.Invalid))
            {
                NotifyOperationsStatus(notApplicableOperations.GetList(), ioDeviceActionData.CurrentDeviceData, OperationStatus.Success, false);
            }
        }

        /// <summary>
        /// Raised by the manager when a device finishes. An unknown identifier still produces a
        /// callback, with a null device, Operation25Skip status and an undefined channel.
        /// </summary>
        private void SingleDeviceOperationComplete(string deviceIdentifier)
        {
            _DeviceDataForIOActions.TryGetValue(deviceIdentifier, out var deviceData);
            NotifyConfigurationStatus(deviceData?.CurrentDeviceData.GetDiscoveryDevice(),
                OverallStatus.Operation25Skip, (IOProtocolType.Undefined));
        }

        /// <summary>
        /// Resolves the result's action name into type, name and OS type, and looks the device up
        /// in the caller's configuration cache, not in the queued entries. It then maps the action
        /// to a success or failure OverallStatus. Action names not in the switch leave notify false
        /// and produce no callback.
        /// </summary>
        private void IOActionResultHandler(string deviceIdentifier, IOActionResultData actionResultData)
        {
            var (ioActionType, ioActionName, osType) = _IOService.GetIOActionInformation(actionResultData.ActionName);
            _Log?.DebugEvent(LogScenarioEvent.One,"Layer 3 {Operation} {Status} received for {Device}",actionResultData.ActionName,actionResultData.Status,deviceIdentifier);
            _DeviceConfigurationsDataCache.TryGetValue(deviceIdentifier, out var deviceData);
            var status = OverallStatus.Invalid;

            var notify = false;

            var ioProtocol = IOProtocolType.Undefined;
            if (deviceData is not null)
            {
                // The reported channel is the protocol of the first metadata action matching the
                // device family; it stays Undefined when the device is unknown or no metadata
                // matches.
                var ioActions = IOActionsMeta.GetIOActions(osType, deviceData.CurrentDeviceData.DeviceFamily, ioActionType,
                    ioActionName);
                if (ioActions.Count > 0)
                {
                    ioProtocol = ioActions[0].ProtocolType;
                }
            }

            switch (ioActionName)
            {
                case IOActionName.GetPortStatus:
                    status = OverallStatus.Operation5Failure;
                    if (actionResultData.Status.Equals(NetworkActionStatus.Success))
                    {
                        status = OverallStatus.Operation4Success;
                    }

                    notify = true;
                   
                    break;

                // Setter and getter results use different status pairs. Any other action type
                // leaves the status at Invalid but still notifies.
                case IOActionName.SetDhcpSnmpNtpTimeDST:
                    if (ioActionType.Equals(IOActionType.Setter))
                    {
                        status = OverallStatus.Operation21Failure;
                        if (actionResultData.Status.Equals(NetworkActionStatus.Success))
                        {
                            status = OverallStatus.Operation20Success;
                        }
                    }
                    else if (ioActionType.Equals(IOActionType.Getter))
                    {
                        // For getters the failure status stands unless the device is in the cache
                        // and the call succeeded. A failed read blanks the name, contact and
                        // location rather than keeping stale values.
                        status = OverallStatus.Operation23Failure;
                        if (deviceData is not null)
                        {
                            if (actionResultData.Status.Equals(NetworkActionStatus.Success))
                            {
                                status = OverallStatus.Operation22Success;
                                DeviceSystemData deviceSystemData = new DeviceSystemData();
                                deviceSystemData.LoadActionParameters(actionResultData.Data);
                                deviceData.CurrentDeviceData.UpdateSystemData(deviceSystemData);
                            }
                            else
                            {
                                deviceData.CurrentDeviceData.DeviceName = string.Empty;
                                deviceData.CurrentDeviceData.DeviceContact = string.Empty;
                                deviceData.CurrentDeviceData.DeviceLocation = string.Empty;
                            }
                        }
                    }
                    notify = true;
                    break;
                case IOActionName.GetImData:
                    status = OverallStatus.Operation19Failure;
                    if (actionResultData.Status.Equals(NetworkActionStatus.Success))
                    {
                        status = OverallStatus.Operation18Success;
                    }

                    notify = true;
                    break;
                case IOActionName.GetAvailableInterfaces:
                    status = OverallStatus.Operation13Failure;
                    if (actionResultData.Status.Equals(NetworkActionStatus.Success))
                    {
                        status = OverallStatus.Operation12Success;
                    }

                    notify = true;
                    break;
                case IOActionName.GetDhcpParameters:
                    status = OverallStatus.Operation43Failure;
                    if (actionResultData.Status.Equals(NetworkActionStatus.Success))
                    {
                        status = OverallStatus.Operation42Success;
                        GetDhcpParametersData dhcpParametersData = new GetDhcpParametersData();
                        dhcpParametersData.LoadActionParameters(actionResultData.Data);
                        if (deviceData is not null)
                        {
                            // The mode comparison is exact and case-sensitive: only "DHCP" selects
                            // Obtain, and any other value, including an empty one, selects
                            // SetAndUse.
                            if (dhcpParametersData.DHCPMode.Equals("DHCP"))
                            {
                                deviceData.CurrentDeviceData.IsDhcpEnabled = true;
                                deviceData.CurrentDeviceData.DhcpSelectedOption = DhcpSelectedOption.Obtain;
                            }
                            else
                            {
                                deviceData.CurrentDeviceData.IsDhcpEnabled = false;
                                deviceData.CurrentDeviceData.DhcpSelectedOption = DhcpSelectedOption.SetAndUse;
                            }
                        }
                    }

                    notify = true;
                    break;
                case IOActionName.GetPLNetConfig:
                    status = OverallStatus.Operation9Failure;
                    if (actionResultData.Status.Equals(NetworkActionStatus.Success))
                    {
                        status = OverallStatus.Operation8Success;
                    }

                    notify = true;
                    break;
                case IOActionName.ReadImData:
                    status = OverallStatus.Operation29Failure;
                    if (actionResultData.Status.Equals(NetworkActionStatus.Success))
                    {
                        // A successful IM read is reported with Operation25Skip rather than a
                        // dedicated success status.
                        status = OverallStatus.Operation25Skip;
                        ImReadData imReadData = new ImReadData();
                        imReadData.LoadActionParameters(actionResultData.Data);
                        if (deviceData is not null)
                        {
                            // Missing IM parameters are created with the four user-editable fields
                            // disabled and empty, so only the three fields read from the device
                            // below become enabled.
                            if (deviceData.CurrentDeviceData.ImDataParameters is null)
                            {
                                deviceData.CurrentDeviceData.ImDataParameters = new ImDataParameters()
                                {
                                    AdditionalInfo = new StringState() { Enabled = false, Value = string.Empty },
                                    InstallationDate = new StringState() { Enabled = false, Value = string.Empty },
                                    LocationIdentifier = new StringState() { Enabled = false, Value = string.Empty },
                                    PlantDesignation = new StringState() { Enabled = false, Value = string.Empty }
                                };
                            }
                            deviceData.CurrentDeviceData.ImDataParameters.SerialNumber =
                                new StringState() { Enabled = true, Value = imReadData.SerialNumber };
                            deviceData.CurrentDeviceData.ImDataParameters.OrderId =
                                new StringState() { Enabled = true, Value = imReadData.ArticleNumber };
                            deviceData.CurrentDeviceData.ImDataParameters.FirmwareVersion =
                                new StringState() { Enabled = true, Value = imReadData.FirmwareVersion };
                        }
                    }

                    notify = true;
                    break;
                
            }
            
            if (notify)
            {
                NotifyConfigurationStatus(deviceData?.CurrentDeviceData.GetDiscoveryDevice(), status, ioProtocol,
                    actionResultData.Data);
            }
        }

        /// <summary>
        /// The description passed to the delegate comes from the parsed result parameters when
        /// given. Otherwise it is whatever a new ConfigurationStatusData holds by default. The
        /// channel is sent as the enum's name.
        /// </summary>
        private void NotifyConfigurationStatus(IDiscoveryDevice deviceData, OverallStatus status,
            IOProtocolType channel = IOProtocolType.Undefined, IList<ActionParameterData> actionResultData = null)
        {
            var configurationStatus = new ConfigurationStatusData();
            if (actionResultData != null)
            {
                configurationStatus.LoadActionParameters(actionResultData);
            }
            _ActionResultStatusHandler?.Invoke(status, deviceData,
                channel.ToString(), configurationStatus.Description);
        }
        #endregion

        #region ReferencedObjects

        private readonly IIOService _IOService;
        
        /// <summary>
        /// Queued per-device work for this run, keyed by MAC string. It is filled during planning
        /// and read by Execute, the IP-dependent release and the completion event.
        /// </summary>
        private readonly IDictionary<string, IOActionDeviceData> _DeviceDataForIOActions;

        private readonly Action<OverallStatus, IDiscoveryDevice, string, string> _ActionResultStatusHandler;
        private Action<DeviceScanData, Operations, OperationStatus, bool> _StatusHandler;

        /// <summary>
        /// Supplied by the caller and shared with it. The result handler looks devices up here by
        /// identifier and writes read-back values into their current data.
        /// </summary>
        private readonly IDictionary<string, DeviceConfigurationsActionData> _DeviceConfigurationsDataCache;
        private IOActionType _IOActionType;
        private EventLogger _Log;
        
        private IIOBulkOperationsManager _DeviceConfigurationManager;
        
        private (RequestPriorityType, RequestPriorityValue) _PriorityData;

        private string _OperationsIdentifier;
        /// <summary>
        /// Volatile so the polling loop in ExecuteIpAddressDependentOperations sees the write made
        /// by Execute on another thread without taking the lock.
        /// </summary>
        private volatile bool _ExecutionStarted;
        #endregion

        #region ClassLevelMembers

        /// <summary>
        /// Static, so one lock is shared by every instance of this class.
        /// </summary>
        private static readonly object _Lock = new object();

        #endregion
    }
}
