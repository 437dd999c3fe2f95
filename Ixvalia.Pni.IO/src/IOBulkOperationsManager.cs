/*
 * Runs device configuration for many devices at once by getting one operation manager per device
 * from the IO service and tracking each in a dictionary keyed by the device's physical address. An
 * operation is either started at once or left registered until
 * PerformPendingDeviceConfigurationAsync executes or discards it. Per-action results pass through
 * OperationActionResultCallback to the callback given to Initialize, so Initialize should come
 * before operations start. As each operation completes it is removed and SingleOperationCompleted
 * is raised; once the dictionary is empty, AllOperationsCompleted fires and the result callback is
 * cleared.
 */
using System.Collections.Concurrent;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.IO
{
    /// <inheritdoc/>
    public class IOBulkOperationsManager : IIOBulkOperationsManager
    {
        #region Constructor

        /// <summary>
        /// Create an instance of PnIO BulkOperations Manager class
        /// </summary>
        public IOBulkOperationsManager(IIOService ioService, ILoggerService logger)
        {
            // Adds go through the IDictionary interface, so registering the same physical address
            // again before its earlier entry is removed throws instead of replacing it.
            _CurrentOperations = new ConcurrentDictionary<string, IIOOperationManager>();
            _IOService = ioService;
            _Logger = logger;
            _Log = _Logger.EventLogger.ForClass<IOBulkOperationsManager>();
        }

        #endregion Constructor

        #region Properties

        /// <inheritdoc/>
        public bool IsScanOperation
        {
            get => _IsScanOperation;
            set
            {
                _IsScanOperation = value;
                if (value)
                {
                    // The scenario is applied to the current logger;
                    // PerformDeviceConfigurationAsync applies it again after setting the session.
                    _Log = _Log?.ForScenario(LogScenario.ScanOperation);
                }
            }
        }

        /// <inheritdoc/>
        public bool IsBackGroundOperation
        {
            get => _IsBackgroundOperation;
            set
            {
                _IsBackgroundOperation = value;
                if (value)
                {
                    _Log = _Log?.ForScenario(LogScenario.BackgroundScan);
                }
            }
        }

        #endregion Properties

        #region Events

        /// <summary>
        /// Triggered once all the operations have been completed. i.e. after all devices configuration is completed
        /// </summary>
        public event Action AllOperationsCompleted;

        /// <summary>
        /// Triggered once single device operation is completed. i.e. after a device configuration is completed
        /// </summary>
        public event Action<string> SingleOperationCompleted;

        #endregion Events

        #region Public Methods

        /// <inheritdoc/>
        public void Initialize(Action<string, IOActionResultData> iOActionResultCallback)
        {
            // Set the IO Operation Callback
            _IOActionResultCallback = iOActionResultCallback;
        }

        /// <inheritdoc/>
        public void PerformDeviceConfigurationAsync(string deviceIdentifier, string devicePhysicalAddress, string operationsIdentifier, IList<(IOActionName, IIOActionData)> actionsData, (RequestPriorityType, RequestPriorityValue) priorityData, OSType deviceOsType, DeviceFamily deviceFamily, IOActionType ioActionType,bool executeImmedialtely = true)
        {
            // Overwritten on every call, so the log session follows the most recent operations
            // identifier.
            _OperationsIdentifier = operationsIdentifier;

            // Set the Session property of the log
            _Log = _Log?.ForSession(_OperationsIdentifier);

            // Precedence is scan, then background, then an Update action type; any other case is
            // logged as a background search.
            if (IsScanOperation)
            {
                _Log = _Log?.ForScenario(LogScenario.ScanOperation);
            }
            else if (IsBackGroundOperation)
            {
                _Log = _Log?.ForScenario(LogScenario.BackgroundScan);
            }
            else if (ioActionType.Equals(IOActionType.Update))
            {
                _Log = _Log?.ForScenario(LogScenario.DeviceConfiguratrion);
            }
            else
            {
                _Log = _Log?.ForScenario(LogScenario.BackgroundSearch);
            }

            // When the IO layer is not initialized, completion is reported here and no operation
            // is created or run.
            if(!_IOService.IsIOLayerInitialized)
            {
                // Raised even when earlier operations are still registered, and before
                // _IOActionType is updated.
                AllOperationsCompleted?.Invoke();
                _Log?.DebugEvent(LogScenarioEvent.IOOperationManager, "Aborting Bulk Operations as IO Layer Not Initialized");
                return;
            }
            _IOActionType = ioActionType;
            // Passing OperationActionResultCallback routes each action result through this manager
            // to the callback set by Initialize.
            var operation = _IOService.GetOperationManager(deviceIdentifier, devicePhysicalAddress, operationsIdentifier, _IOActionType, actionsData, priorityData, deviceOsType, deviceFamily, OperationActionResultCallback);
            operation.IsScanOperation = IsScanOperation;
            operation.IsBackGroundOperation = IsBackGroundOperation;
            lock (_OperationsLock)
            {
                _Log?.DebugEvent(LogScenarioEvent.IOOperationManager, "{Device} added for Layer3 Operations Management", devicePhysicalAddress);
                _CurrentOperations.Add(devicePhysicalAddress, operation);
            }

            // When false, the operation stays registered without a completion handler until
            // PerformPendingDeviceConfigurationAsync runs it.
            if (executeImmedialtely)
            {
                operation.OperationCompleted += Operation_OperationCompleted;
                operation.Execute();
            }
        }

        /// <inheritdoc/>
        public void PerformPendingDeviceConfigurationAsync(string currentIpAddress, string deviceIdentifier, bool canExecute = true)
        {
            if (!_IOService.IsIOLayerInitialized)
            {
                AllOperationsCompleted?.Invoke();
                return;
            }
            // Keys are the physical addresses stored by PerformDeviceConfigurationAsync, so
            // deviceIdentifier must carry that value to find the deferred operation.
            var currentDevice = _CurrentOperations.Where(x => x.Key.Equals(deviceIdentifier)).ToList();
            if (canExecute == true && currentDevice.Count > 0)
            {
                _Log?.DebugEvent(LogScenarioEvent.IOOperationManager, "{Count} Pending Layer3 operations for {Device}", currentDevice.Count, currentIpAddress);
                // The address is set before subscribing and executing, so the operation runs
                // against the device's current address.
                currentDevice[0].Value.DeviceIpAddress = currentIpAddress;
                currentDevice[0].Value.OperationCompleted += Operation_OperationCompleted;
                currentDevice[0].Value.Execute();
            }
            else
            {
                // A discarded or unknown device is removed, a no-op if absent, and completion is
                // rechecked so AllOperationsCompleted can still fire when it was the last entry.
                lock (_OperationsLock)
                {
                    _CurrentOperations.Remove(deviceIdentifier);
                }
                CheckAndNotifyOperationsComplete();
            }
        }

        #endregion Public Methods

        #region Private Methods/Variables

        private readonly object _OperationsLock = new();
        private readonly IIOService _IOService;
        private readonly IDictionary<string, IIOOperationManager> _CurrentOperations;
        private string _OperationsIdentifier;
        private EventLogger _Log;
        private ILoggerService _Logger;
        private Action<string, IOActionResultData> _IOActionResultCallback;
        private IOActionType _IOActionType;
        private bool _IsScanOperation;
        private bool _IsBackgroundOperation;
        private void Operation_OperationCompleted(string deviceIdentifier)
        {
            if (!string.IsNullOrEmpty(deviceIdentifier))
            {
                if (_CurrentOperations is not null)
                {
                    // First throws if no entry matches, for example when a completion is reported
                    // twice for one device.
                    var kvPair = _CurrentOperations.First(x => x.Key.Equals(deviceIdentifier));

                    _Log?.DebugEvent(LogScenarioEvent.OperationActionsCompleted, "for {Device}", deviceIdentifier);

                    // Notify subscribers about completion of operation of one device in bulk set

                    SingleOperationCompleted?.Invoke(kvPair.Key);
                    lock (_OperationsLock)
                    {
                        // Removing the key/value pair deletes the entry only when both the key and
                        // the stored operation match.
                        _CurrentOperations.Remove(kvPair);
                    }
                    // Unsubscribing stops a later completion from the same operation from
                    // re-entering this handler.
                    kvPair.Value.OperationCompleted -= Operation_OperationCompleted;
                    _Log?.VerboseEvent(LogScenarioEvent.IOOperationManager, "{Number} of devices Still to complete Layer3 Operations", _CurrentOperations?.Count);
                }
            }
            // Runs even for a null or empty identifier, so the emptiness check still happens.
            CheckAndNotifyOperationsComplete();
        }

        private void CheckAndNotifyOperationsComplete()
        {
            // If no operation left in _CurrentOperations then notify successfull completion of ALL device operation in bulk set

            lock (_OperationsLock)
            {
                // With two devices, the first completion leaves a count of 1 and nothing fires;
                // the second leaves 0 and AllOperationsCompleted is raised.
                if (_CurrentOperations?.Count <= 0)
                {
                    _Log?.DebugEvent(LogScenarioEvent.IOOperationManager, "Completed All Layer3 Opeations for all Devices");

                    // Notify subscribers about completion of operation of ALL devices in bulk set

                    AllOperationsCompleted?.Invoke();
                    // After this, action results are dropped until Initialize sets a callback
                    // again.
                    _IOActionResultCallback = null;
                }
            }
        }

        /// <summary>
        /// Callback method to notify the changes in state and proress after completion of each IO action of IOAction Operation.
        /// </summary>
        /// <param name="deviceIdentifier">Unique Id of the device, for which this operations is related</param>
        /// <param name="actionResultData"><see cref="IOActionResultData"/> corresponding to the IOAction event</param>
        private void OperationActionResultCallback(string deviceIdentifier, IOActionResultData actionResultData)
        {
            _Log?.VerboseEvent(LogScenarioEvent.IOOperationManager, "Calling Callback method for Layer 3 operations for {Device}", deviceIdentifier);
            // Results that arrive before Initialize or after all operations completed find no
            // callback and are ignored.
            _IOActionResultCallback?.Invoke(deviceIdentifier, actionResultData);
        }

        #endregion Private Methods/Variables
    }
}
