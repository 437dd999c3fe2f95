/*
 * Bridges callers to a device configuration IO layer reached through IOLayerManagedWrapper:
 * requests are serialized with ToTransferObjectData and passed on as get or set tasks, and status
 * strings come back through two callbacks registered at initialization. Each callback hands its
 * string to a worker task that parses it into an IOProgressResponse under a shared lock. It then
 * sends an IOActionResultData to every listener in a static list and raises
 * OnDeviceActionStatusReceived. The handler list and callback delegates are static, so all
 * instances share them, and each new instance clears the list. Disposing stops the IO layer and
 * drops the callbacks and listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Logger;
namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Implements both service interfaces with the same members and owns the IO layer's lifetime
    /// through IDisposable.
    /// </summary>
    public class IOService : IIOService, IIOServiceRaw, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Listener list shared by every instance; writes are guarded by _AddActionsLockObject and
        /// dispatch reads a copy taken under that lock.
        /// </summary>
        private static readonly IList<Action<IOActionResultData>> _IoActionResultHandlers = new List<Action<IOActionResultData>>();
        private static readonly object _AddActionsLockObject = new object();
        private static readonly object _ReadInfoLockObject = new object();
        /// <summary>
        /// Serializes status notifications from both callbacks, so listeners never run for two
        /// statuses at once.
        /// </summary>
        private static readonly object _LockObject = new object();
        /// <summary>
        /// Delegates handed to the IO layer at initialization; ReleaseUnmanagedResources nulls both
        /// after stopping the layer.
        /// </summary>
        private static GetDeviceInformationCallBack _GetDeviceInformationCallbackHandler;
        private static SetDeviceInformationCallBack _SetDeviceInformationCallbackHandler;
        private readonly ILoggerService _LoggerService;
        /// <summary>
        /// Not readonly because PerformGetOperation and NotifyActionStatusReceived replace it with
        /// a session-scoped logger, so later entries carry the most recent session seen.
        /// </summary>
        private EventLogger _Log;
        
#endregion Private Fields

        #region ctor

        public IOService(IDeviceCredentialService deviceCredentialService, ILoggerService loggerService)
        {            
            _LoggerService = loggerService;
            _Log = loggerService.EventLogger.ForClass<IOService>().ForSession(string.Empty).ForScenario(LogScenario.Startup);
            DeviceCredentialService = deviceCredentialService as DeviceCredentialService;
            // Both handlers must be assigned before Initialize, since Initialize passes these
            // fields to the IO layer.
            _GetDeviceInformationCallbackHandler = GetDeviceInformationReceived;
            _SetDeviceInformationCallbackHandler = SetDeviceInformationStatusReceived;
            Initialize();
            // Because the list is static, constructing another instance discards listeners added
            // through any earlier instance.
            _IoActionResultHandlers.Clear();
        }
        ~IOService()
        {
            // With disposing false, Dispose skips ReleaseUnmanagedResources, so the IO layer is
            // stopped only by an explicit Dispose call.
            Dispose(false);
        }

#endregion ctor
        #region Events

        public event DeviceActionStatusHandler OnDeviceActionStatusReceived;

#endregion Events

        #region Properties

        public bool IsDisposed { get; set; }
        public bool IsIOLayerInitialized { get; private set; }

#endregion Properties

        #region Helpers

        internal DeviceCredentialService DeviceCredentialService { get; }
        
#endregion Helpers
        #region Public Methods

        /// <summary>
        /// Calls the IO layer only while the flag is false, so repeated calls after a success do
        /// nothing; on an exception the flag stays false and the next get or set request tries
        /// again.
        /// </summary>
        public void Initialize()
        {
            try
            {
                if (!IsIOLayerInitialized)
                {
                    IsIOLayerInitialized = IOLayerManagedWrapper.API_InitializeDeviceConfiguration(_GetDeviceInformationCallbackHandler, _SetDeviceInformationCallbackHandler);
                    _Log?.InfoEvent(LogScenarioEvent.Initialized, string.Empty);
                }
            }
            catch (Exception exception)
            {
                IsIOLayerInitialized = false;
                _Log?.ErrorEvent(LogScenarioEvent.Failed, "with Error {Error}", exception);
            }
        }
        /// <summary>
        /// Forwards the session identifier directly, without the initialization check the get and
        /// set paths make.
        /// </summary>
        public void CancelSession(string sessionIdentifier)
        {
            IOLayerManagedWrapper.API_CancelDeviceConfigurationTask(sessionIdentifier);
        }
        /// <summary>
        /// Ensures the layer is initialized, serializes the request and queues it as get tasks; a
        /// null request yields null transfer data, so nothing is sent and only the log entry is
        /// written.
        /// </summary>
        public void PerformGetOperation(IORequest request)
        {
            if (!IsIOLayerInitialized)
            {
                Initialize();
            }
            var transferObjectData = request?.ToTransferObjectData();
            _Log = _Log?.ForSession(request?.SessionIdentifier);
            // Logs only the first device's address, while all operation names are joined with '|'
            // characters.
            _Log?.DebugEvent(LogScenarioEvent.Request, "Get Request for {Device} for {Operations}", request?.DeviceInformation[0]?.IpAddress, string.Join('|', request?.Operations?.Select(x => x.ActionName)));

            // Empty or null transfer data is never passed to the IO layer.
            if (!string.IsNullOrEmpty(transferObjectData))
            {
                IOLayerManagedWrapper.API_GetDeviceConfigutationTasks(transferObjectData);
            }
        }
        
        /// <summary>
        /// Mirrors PerformGetOperation for set tasks, but dereferences the request without null
        /// checks and does not rescope the logger to the request's session.
        /// </summary>
        public void PerformSetOperation(IORequest request)
        {
            if (!IsIOLayerInitialized)
            {
                Initialize();
            }
            var transferObjectData = request.ToTransferObjectData();
            _Log?.DebugEvent(LogScenarioEvent.Request, "Set Request for {Device} for {Operations}", request.DeviceInformation[0]?.IpAddress, string.Join('|', request.Operations?.Select(x => x.ActionName)));

            if (!string.IsNullOrEmpty(transferObjectData))
            {
                IOLayerManagedWrapper.API_SetDeviceConfigurationTasks(transferObjectData);
            }
        }
        
        /// <summary>
        /// Each call builds a new IOOperationsManager bound to this service and the shared logger
        /// service, initialized with the device, session, actions, priority and the per-result
        /// callback.
        /// </summary>
        public IIOOperationManager GetOperationManager(string deviceIdentifier,
                                                       string devicePhysicalAddress,
                                                       string sessionIdentifier,
                                                       IOActionType actionType,
                                                       IList<(IOActionName ioActionName,
                                                       IIOActionData ioActionData)> actions,
                                                       (RequestPriorityType requestPriorityType,
                                                          RequestPriorityValue requestPriorityValue) priorityData,
                                                       OSType deviceOsType,
                                                       DeviceFamily deviceFamily,
                                                       Action<string, IOActionResultData> ioActionResultCallback)
        {
            var ioOperationManager = new IOOperationsManager(this, _LoggerService);
            ioOperationManager.Initialize(deviceIdentifier,
                                          devicePhysicalAddress,
                                          sessionIdentifier,
                                          actionType,
                                          actions,
                                          priorityData,
                                          deviceOsType,
                                          deviceFamily,
                                          ioActionResultCallback);
            _Log?.VerboseEvent(LogScenarioEvent.Method, "Created Operation Manager for {Device}", deviceIdentifier);
            return ioOperationManager;
        }
        
        /// <summary>
        /// Returns a new bulk manager for each call, bound to this service and initialized with
        /// only the result callback.
        /// </summary>
        public IIOBulkOperationsManager
        	GetDevicesConfigurationManager(Action<string, IOActionResultData> ioActionResultCallback)
        {
            var ioOperationsManager = new IOBulkOperationsManager(this, _LoggerService);
            ioOperationsManager.Initialize(ioActionResultCallback);
            _Log?.VerboseEvent(LogScenarioEvent.Method, "Created Bulk Configurations Manager");
            return ioOperationsManager;
        }
        
        public (IOActionType actionType,
                IOActionName actionName,
                OSType osType) GetIOActionInformation(string ioActionName)
        {
            return IOActionsMeta.GetIOActionInformation(ioActionName);
        }
        /// <summary>
        /// Delegate equality compares target and method, so adding an equivalent delegate a second
        /// time is ignored and a listener is never invoked twice per status.
        /// </summary>
        public void AddActionStatusListener(Action<IOActionResultData> ioActionResultHandler)
        {
            lock (_AddActionsLockObject)
            {
                if (!_IoActionResultHandlers.Any(x => x.Equals(ioActionResultHandler)))
                {
                    _Log?.VerboseEvent(LogScenarioEvent.Method, "Adding IO Action Result Handler: {Handler}", ioActionResultHandler?.GetType().ToString());
                    _IoActionResultHandlers.Add(ioActionResultHandler);
                }
            }
        }
        /// <summary>
        /// Removes one matching entry; a delegate that was never added is ignored without error.
        /// </summary>
        public void RemoveActionStatusListener(Action<IOActionResultData> ioActionResultHandler)
        {
            lock (_AddActionsLockObject)
            {
                if (_IoActionResultHandlers.Any(x => x.Equals(ioActionResultHandler)))
                {
                    _Log?.VerboseEvent(LogScenarioEvent.Method, "Removing IO Action Result Handler: {Handler}", ioActionResultHandler?.GetType().ToString());
                    _IoActionResultHandlers.Remove(ioActionResultHandler);
                }
            }
        }
        #endregion Public Methods
        #region Private Methods

        /// <summary>
        /// Returns to the IO layer's calling thread at once and parses on a worker task; since
        /// tasks contend for _LockObject, statuses may be delivered in a different order than they
        /// arrived.
        /// </summary>
        private void GetDeviceInformationReceived(string deviceActionStatus)
        {
            Task.Run(() =>
            {
                lock (_LockObject)
                {
                    NotifyActionStatusReceived(deviceActionStatus);
                }
            });
        }
        private void SetDeviceInformationStatusReceived(string deviceActionStatus)
        {
            Task.Run(() =>
            {
                lock (_LockObject)
                {
                    NotifyActionStatusReceived(deviceActionStatus);
                }
            });
        }
        /// <summary>
        /// Deserializes the raw status string; if the result is null, the method returns after
        /// logging, so neither listeners nor the event see it.
        /// </summary>
        private void NotifyActionStatusReceived(string deviceActionStatus)
        {
            IOProgressResponse response =
                new TransferData()
                {
                    Value = deviceActionStatus
                }.ToModel<IOProgressResponse>();
            _Log = _Log?.ForSession(response?.SessionIdentifier);
            _Log?.DebugEvent(LogScenarioEvent.Notification, "for {IpAddress} with Status-{Status} for {Operation}", response?.IpAddress, response?.ActionStatus, response?.ActionName);
            if (response is null)
            {
                return;
            }
            // Builds the result payload only when at least one listener exists; otherwise it logs
            // a warning, and the event below is still raised in both branches.
            if (_IoActionResultHandlers?.Count > 0)
            {
                var resultData = new IOActionResultData()
                {
                    OperationsIdentifier = response.SessionIdentifier,
                    DeviceIdentifier = response.IpAddress,
                    ActionName = response.ActionName,
                    Status = GetActionStatus(response.ActionStatus),
                    Data = response.ResultData.Get(),
                    MessageStatus=response.MessageStatus,
                    MessageType=GetMessageType(response.MessageType),
                    ProgressPercentage = response.ProgressPercentage
                };
                lock (_ReadInfoLockObject)
                {
                    // Checked again under the read lock because a listener may have been removed
                    // between the outer check and acquiring the lock.
                    if (_IoActionResultHandlers?.Count > 0)
                    {
                        // The loop runs over a copy taken under the add/remove lock, so a listener
                        // added or removed meanwhile does not disturb it.
                        Action<IOActionResultData>[] handlers;
                        lock (_AddActionsLockObject)
                            handlers = _IoActionResultHandlers.ToArray();
                        for (int i = 0; i < handlers.Length; i++)
                        {
                            handlers[i]?.Invoke(resultData);
                        _Log?.VerboseEvent(LogScenarioEvent.Method, "Invoked action result handler for {Device}", resultData.DeviceIdentifier);
                        }
                    }
                }
            }
            else
            {
                _Log?.WarningEvent(LogScenarioEvent.Method, "No Action handlers found for device {IpAddress}", response.IpAddress);
            }
            // Event subscribers receive the raw parsed response, not the IOActionResultData given
            // to listeners.
            OnDeviceActionStatusReceived?.Invoke(response);
        }

        /// <summary>
        /// Case-insensitive match: "PASSED" lowers to "passed" and returns Success, while "failed",
        /// an empty string or null all return Failure.
        /// </summary>
        private NetworkActionStatus GetActionStatus(string ioResponseStatus)
        {
            switch (ioResponseStatus?.ToLower())
            {
                case "passed":
                    {
                        return NetworkActionStatus.Success;
                    }
                default:
                    {
                        return NetworkActionStatus.Failure;
                    }
            }
        }
        /// <summary>
        /// Stops the IO layer before clearing its callbacks and the shared listener list, so this
        /// affects every instance.
        /// </summary>
        private void ReleaseUnmanagedResources()
        {
            IOLayerManagedWrapper.API_StopDeviceConfiguration();
            _SetDeviceInformationCallbackHandler = null;
            _GetDeviceInformationCallbackHandler = null;
            _IoActionResultHandlers.Clear();
        }
        
#endregion Private Methods
        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// IsDisposed makes repeated calls no-ops; because its setter is public, setting it
        /// externally to true also makes Dispose skip stopping the IO layer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    ReleaseUnmanagedResources();
                }
                IsDisposed = true;
            }
        }
        /// <summary>
        /// Case-insensitive: "Progress" maps to Progress, and any other value, including null, is
        /// treated as a final Result.
        /// </summary>
        private  IOMessageType GetMessageType(string ioResponseMessageType)
        {
            switch (ioResponseMessageType?.ToLower())
            {
                case "progress":
                    return IOMessageType.Progress;
                default:
                    return IOMessageType.Result;
            }
        }

#endregion IDisposable
    }
}
