/*
 * Runs a set of Get or Set actions against one device and reports their progress. Initialize
 * stores the device data, queues the actions and subscribes to the IO service's result events.
 * Execute then takes the next group from the queue, builds an IORequest with credentials and one
 * operation per action, and hands it to the service. Results arrive through IoActionResultHandler.
 * It retries a failed action first with default credentials and then with the next available
 * implementation, and it moves to the next group once no tracked action is pending. When the queue
 * is empty the manager raises OperationCompleted and unsubscribes, and status updates go to the
 * configuration status service at each stage.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO.Common.ActionData;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Represents the manager class to execute operations for a single device.
    /// </summary>
    public class IOOperationsManager : IIOOperationManager
    {
        #region Private Member Variables

        /// <summary>
        /// Role names written into change-password data, chosen by OS. AdminRole is also used for
        /// the fallback SSH credentials when the state matches neither credential case.
        /// </summary>
        private const string AdminRole = "admin";
        private const string AdministratorRole = "administrator";
        private readonly IOService _IOService;
        /// <summary>
        /// Guards request building and result handling. C# locks are reentrant, so when a result
        /// triggers a retry on the same thread, the nested locks taken in the retry path do not
        /// block.
        /// </summary>
        private readonly object _OperationLock = new object();
        /// <summary>
        /// Rebuilt for every group or retry in ExecuteInternal, so it holds only the operations of
        /// the latest submission.
        /// </summary>
        private IORequest _IORequest;
        private IOActionType _IOActionType;
        private OSType _DeviceOsType;
        private DeviceFamily _DeviceFamily;
        /// <summary>
        /// Set after a successful SetPasswordConfig. From then on these values override the SSH
        /// user and password of every later request from this manager.
        /// </summary>
        private string ChangedDeviceSshUserName = string.Empty;
        private string ChangedDeviceSshPassword = string.Empty;
        /// <summary>
        /// Progress of each action that has been sent and has no final result yet. An entry stays
        /// here across retries and is removed when the action succeeds or runs out of
        /// implementations; an empty list lets the next queued group run.
        /// </summary>
        private IList<IOActionProgress> _PendingIOActions;
        /// <summary>
        /// Copy of all actions given to Initialize, read when Execute logs the operation list.
        /// </summary>
        private IList<(IOActionName ioActionName, IIOActionData actionData)> _AllActions;
        private IIOActionsQueueManager _IOActionsQueueManager;
        private Action<string, IOActionResultData> _IOActionResultCallback;
        private string _OperationManagerIdentifier;
        /// <summary>
        /// Priority type and value stamped on every operation added to a request.
        /// </summary>
        private (RequestPriorityType priorityType, RequestPriorityValue priority) PriorityData;
        private EventLogger _Log;
        private bool _IsScanOperation;
        private bool _IsBackgroundOperation;

        #endregion

        /// <summary>
        /// Keeps the service as its concrete IOService type and a logger scoped to this class.
        /// </summary>
        public IOOperationsManager(IIOService ioService, ILoggerService logger)
        {
            _IOService = ioService as IOService;
            _Log = logger.EventLogger.ForClass<IOOperationsManager>();
        }

        /// <summary>
        /// Setting true narrows the logger to the Scan scenario at once. Initialize rebuilds the
        /// logger and checks the flag again, so the flag may be set before or after it.
        /// </summary>
        public bool IsScanOperation
        {
            get => _IsScanOperation;
            set
            {
                _IsScanOperation = value;
                if (value)
                {
                    _Log = _Log?.ForScenario(LogScenario.Scan);
                }
            }
        }
        /// <summary>
        /// Same pattern as IsScanOperation, for the Background scenario. If both flags are true,
        /// Initialize picks Scan.
        /// </summary>
        public bool IsBackGroundOperation
        {
            get => _IsBackgroundOperation;
            set
            {
                _IsBackgroundOperation = value;
                if (value)
                {
                    _Log = _Log?.ForScenario(LogScenario.Background);
                }
            }
        }

        /// <summary>
        /// Raised with the physical address when the run ends, including the early exit in Execute.
        /// </summary>
        public event Action<string> OperationCompleted;

        /// <summary>
        /// Used as the device identifier in requests and to filter incoming results. A successful
        /// ConfigureNetwork can replace it with the new IP address.
        /// </summary>
        public string DeviceIpAddress { get; set; }

        public string DevicePhysicalAddress { get; private set; }

        /// <summary>
        /// Must run before Execute: it sets the device data, builds the action queue and subscribes
        /// to result events. The logging scenario is chosen in this order: Scan, then Background,
        /// then Get, else Set.
        /// </summary>
        public void Initialize(string deviceIdentifier, string devicePhysicalAddress, string operationsIdentifier, IOActionType actionType, IList<(IOActionName ioActionName, IIOActionData actionData)> actions, (RequestPriorityType priorityType, RequestPriorityValue priority) priorityData, OSType deviceOsType, DeviceFamily deviceFamily, Action<string, IOActionResultData> ioActionResultCallback)
        {
            _DeviceOsType = deviceOsType;
            _DeviceFamily = deviceFamily;
            DeviceIpAddress = deviceIdentifier;
            DevicePhysicalAddress = devicePhysicalAddress;
            _OperationManagerIdentifier = operationsIdentifier;
            _IOActionType = actionType;
            PriorityData = priorityData;
            _IOActionResultCallback = ioActionResultCallback;
            _PendingIOActions = new List<IOActionProgress>();
            // ToList makes a separate list, so later changes to the caller's list do not alter the
            // logged operations.
            _AllActions = actions.ToList();

            // Scopes the logger to this operation's session and device before the scenario is
            // picked.
            _Log = _Log.ForSession(_OperationManagerIdentifier)
                .ForContext("Device", DevicePhysicalAddress);
            if (IsScanOperation)
            {
                _Log = _Log?.ForScenario(LogScenario.Scan);
            }
            else if (IsBackGroundOperation)
            {
                _Log = _Log?.ForScenario(LogScenario.Background);
            }
            else if (_IOActionType.Equals(IOActionType.Get))
            {
                _Log = _Log?.ForScenario(LogScenario.Get);
            }
            else
            {
                _Log = _Log?.ForScenario(LogScenario.Set);
            }


            // Summary of the form type-name|name. For example, Set with ConfigureNetwork and
            // SetPasswordConfig gives "Set-ConfigureNetwork|SetPasswordConfig".
            var operations = $"{actionType}-{string.Join('|', actions.Select(x => x.ioActionName.ToString()))}";
            // PendingProcess is reported before anything is queued, so observers see the whole
            // planned operation.
            ServiceUtilities.ConfigurationsStatusService?.SendConfigruationStatus(new DeviceConfigurationStatus
            {
                OperationsIdentifier = _OperationManagerIdentifier,
                StatusType = ConfigStatusType.PendingProcess,
                Data = operations,
                DevicePhysicalAddress = devicePhysicalAddress,
                DeviceIpAddress = deviceIdentifier
            });


            // A fresh queue per Initialize; GetNextActionsToExecute later hands back groups of
            // these actions to run together. The listener added next receives results for every
            // operation the service runs, and the handler filters them by device and session.
            _IOActionsQueueManager = new IOActionsQueueManager();
            _IOActionsQueueManager.AddActionsToQueue(actions);
            //Listen to Queue Event
            _IOService.AddActionStatusListener(IoActionResultHandler);
        }

        /// <summary>
        /// Method to execute all actions in the queue.
        /// </summary>
        public void Execute()
        {
            // Without an initialized IO layer nothing is sent: completion is reported at once and
            // no action runs.
            if (!_IOService.IsIOLayerInitialized)
            {
                _Log?.WarningEvent(LogScenarioEvent.AbortLayerOperations, "Aborting Layer operations on {Device}:{IpAddress}", DevicePhysicalAddress, DeviceIpAddress);
                OperationCompleted?.Invoke(DevicePhysicalAddress);
                return;
            }

            var operations = $"{_IOActionType}-{string.Join('|', _AllActions?.Select(x => x.ioActionName.ToString()))}";
            _Log?.InfoEvent(LogScenarioEvent.PerformOperationsOnDevice, "{Operations} on {Device}:{IpAddress}", operations, DevicePhysicalAddress, DeviceIpAddress);
            //To execute Next Queues
            CheckNextAvailableActions();
        }

        /// <summary>
        /// Central step of the loop. It is called from Execute, after each fully resolved group,
        /// and when a group yields no operations; a null or empty group ends the whole operation.
        /// </summary>
        private void CheckNextAvailableActions()
        {
            var pendingActions = _IOActionsQueueManager.GetNextActionsToExecute();
            if (pendingActions != null && pendingActions.Count > 0)
            {
                var actionState = GetInitialActionState();
                ExecuteInternal(pendingActions, actionState);
            }
            else
            {
                CompleteOperation();
            }
        }

        /// <summary>
        /// Starts with non-default credentials when the credential service has them, otherwise with
        /// defaults. A failed non-default attempt later falls back to defaults.
        /// </summary>
        private IOActionState GetInitialActionState()
        {
            var actionState = IOActionState.ExecuteWithDefaultCredentials;
            if (_IOService.DeviceCredentialService.HasNonDefaultCredentials)
            {
                actionState = IOActionState.ExecuteWithNonDefaultCredentials;
            }

            _Log?.DebugEvent(LogScenarioEvent.InitializeIOActionState, "Initial State of execution is {ActionState} on {Device}:{IpAddress}", actionState, DevicePhysicalAddress, DeviceIpAddress);
            return actionState;
        }

        private void ExecuteInternal(IList<(IOActionName ioActionName, IIOActionData actionData)> actions, IOActionState actionState)
        {
            // Held for the whole build-and-send step, so a result handled on another thread cannot
            // change pending state while the request is assembled.
            lock (_OperationLock)
            {
                //For Clean up - request  create new
                _IORequest = new IORequest();

                // A null group is skipped and the queue advances.
                if (actions == null)
                {
                    CheckNextAvailableActions();
                    return;
                }
                _Log?.DebugEvent(LogScenarioEvent.ExecuteQueuedActions, "Executing current queue Operations- {Operations} on {Device}:{IpAddress}", string.Join(":", actions.Select(x => x.ioActionName.ToString())), DevicePhysicalAddress, DeviceIpAddress);

                // Credentials go into the new request first; the operations for the same actions
                // are added after them.
                AddDeviceInformationToRequest(actions, actionState);

                // When no action in the group has an implementation for this OS and family, the
                // request is empty. Sending is then skipped and the next group is tried instead.
                var operationsAdded = AddOperationsToRequest(actions, actionState);
                //Execute next queue to avoid Crux failure
                if (!operationsAdded)
                {
                    CheckNextAvailableActions();
                    return;
                }

                // One status is sent per action. Priority is the 1-based index of the
                // implementation being tried (index 0 gives 1), and Data names its API. New
                // actions start at index 0; retried ones report their current index.
                foreach (var action in actions)
                {
                    var pendingAction = _PendingIOActions.FirstOrDefault(x => x.ActionType.Equals(_IOActionType) && x.ActionName.Equals(action.ioActionName));
                    var configurationStatusType = GetConfigStatusType(pendingAction, actionState);
                    ServiceUtilities.ConfigurationsStatusService?.SendConfigruationStatus(new DeviceConfigurationStatus
                    {
                        OperationsIdentifier = _OperationManagerIdentifier,
                        Priority = pendingAction != null ? pendingAction.CurrentIOActionIndex + 1 : 1,
                        StatusType = configurationStatusType,
                        ConfigurationType = $"{_IOActionType}-{action.ioActionName}",
                        Data = pendingAction?.AvailableIOActions[pendingAction.CurrentIOActionIndex]?.IOActionApiName,
                        DevicePhysicalAddress = DevicePhysicalAddress,
                        DeviceIpAddress = DeviceIpAddress
                    });
                }

                //Perform Crux IO Operations
                switch (_IOActionType)
                {
                    // Any other action type falls out of the switch, and nothing is sent for it.
                    case IOActionType.Get:
                        _IOService.PerformGetOperation(_IORequest);
                        break;
                    case IOActionType.Set:
                        _IOService.PerformSetOperation(_IORequest);
                        break;
                }
            }
        }

        /// <summary>
        /// Picks the status to report. Non-default credentials existing while the state is default
        /// gives RetryWithDefaultCredentials. Index 1 under non-default credentials gives
        /// RetryWithOtherPriority. A first attempt at index 0 gives ProcessingConfiguration.
        /// </summary>
        private ConfigStatusType GetConfigStatusType(IOActionProgress currentActionData, IOActionState actionState)
        {
            if (_IOService.DeviceCredentialService.HasNonDefaultCredentials
                && actionState.Equals(IOActionState.ExecuteWithDefaultCredentials))
            {
                return ConfigStatusType.RetryWithDefaultCredentials;
            }

            // Index + 1 > 1 holds for any index of 1 or more, i.e. a second or later
            // implementation.
            if (currentActionData != null
                && currentActionData.CurrentIOActionIndex + 1 > 1
             && actionState.Equals(IOActionState.ExecuteWithNonDefaultCredentials))
            {
                return ConfigStatusType.RetryWithOtherPriority;
            }

            return ConfigStatusType.ProcessingConfiguration;
        }

        /// <summary>
        /// To add device constant information to request.
        /// </summary>
        private void AddDeviceInformationToRequest(IList<(IOActionName ioActionName, IIOActionData actionData)> actions, IOActionState actionState)
        {
            // Credentials follow the state: the default or non-default sets from the credential
            // service. Both are cloned before the timeout, retry and user changes below are
            // applied.
            var deviceInformation = new DeviceInformation(DeviceIpAddress);
            var snmpCredentials = GetSnmpCredentials(actionState).Clone();
            var cliCredentials = GetSshCredentials(actionState).Clone();
            // A password changed earlier in this run replaces the SSH user and password taken from
            // the credential service.
            if (!string.IsNullOrEmpty(ChangedDeviceSshUserName))
            {
                _Log?.VerboseEvent(LogScenarioEvent.UseNewLogCredentials, "Executing Request with new user {User} {Operations} on {Device}:{IpAddress}", ChangedDeviceSshUserName, DevicePhysicalAddress, DeviceIpAddress);
                cliCredentials.UserIdentifier = ChangedDeviceSshUserName;
                cliCredentials.Password = ChangedDeviceSshPassword;
            }

            // Because && binds tighter than ||, the lambda matches GetDeviceLanIPAddress of either
            // action type, or GetFirmwareVersion when the type is Get. The longer SNMP timeout
            // applies on Ios when no action in the group matches.
            if (_DeviceOsType.Equals(OSType.Ios)
                && !actions.Any(x => x.ioActionName.Equals(IOActionName.GetDeviceLanIPAddress)
                || x.ioActionName.Equals(IOActionName.GetFirmwareVersion)
                && _IOActionType.Equals(IOActionType.Get)))
            {
                _Log?.VerboseEvent(LogScenarioEvent.AdaptTimeout, "Increasing Snmp TImeout to {Timeout} on {Device}:{IpAddress}", 20000, DevicePhysicalAddress, DeviceIpAddress);
                snmpCredentials.TimeOut = 1000 * 20;
            }

            // CLI actions on IOS 12 fails if big operations are involved or some delay between the operations.
            if (_DeviceOsType.Equals(OSType.Ios)
                && actions.Any(x => (x.ioActionName.Equals(IOActionName.ConfigureNetwork) || x.ioActionName.Equals(IOActionName.GetRunningConfigUsb))
                && _IOActionType.Equals(IOActionType.Set)))
            {
                // Reached for Set groups on Ios that contain ConfigureNetwork or
                // GetRunningConfigUsb.
                _Log?.VerboseEvent(LogScenarioEvent.AdaptTimeout, "Increasing Cli TImeout to {Timeout} on {Device}:{IpAddress}", 20, DevicePhysicalAddress, DeviceIpAddress);
                cliCredentials.TimeOut = 20;
            }

            //Handling for Smart Services
            if (_DeviceOsType.Equals(OSType.Ros))
            {
                // On Ros, any GetClockTime in the group sets the SNMP timeout to 8 * 1000. The Ios
                // rules above never apply on Ros, so nothing overwrites this value.
                if (actions.Any(x => x.ioActionName.Equals(IOActionName.GetClockTime)))
                {
                    snmpCredentials.TimeOut = 8 * 1000;
                }
            }

            // This check runs after the OS-specific ones. It only lowers Retries, so it combines
            // with a raised timeout rather than replacing it.
            if (actions.Any(x => x.ioActionName.Equals(IOActionName.ReadStagingValue)
             || x.ioActionName.Equals(IOActionName.GetDeviceLanIPAddress)
             || x.ioActionName.Equals(IOActionName.GetDeviceFoundIPAddress)))
            {
                _Log?.VerboseEvent(LogScenarioEvent.AdaptTimeout, "Reducing Snmp TImeout to {Timeout} on {Device}:{IpAddress}", 0, DevicePhysicalAddress, DeviceIpAddress);


                // These actions follow multiple snmp actions using same credentials objects so reducing the timeout
                snmpCredentials.Retries = 0;
            }
            // Runs last, so for a change-password request the user and old password from the
            // action data take precedence over both stored and changed credentials.
            CheckForChangePasswordAction(actions, cliCredentials);
            deviceInformation.AddSnmpCredentials(snmpCredentials);
            deviceInformation.AddSshCredentials(cliCredentials);
            // The session identifier lets the result handler match results back to this manager.
            _IORequest.SessionIdentifier = _OperationManagerIdentifier;
            _IORequest.AddDevice(deviceInformation);
        }


        /// <summary>
        /// Looks only at the first SetPasswordConfig in a Set group, and only when its data is
        /// DeviceCredentialsData. The role set depends on the OS: AdministratorRole for Ios,
        /// AdminRole for any other.
        /// </summary>
        private void CheckForChangePasswordAction(IList<(IOActionName IOActionName, IIOActionData IOActionData)> actions, SshCredentials cliCredentials)
        {
            var changePasswordActions = actions?.Where(x => x.IOActionName.Equals(IOActionName.SetPasswordConfig) && _IOActionType.Equals(IOActionType.Set)).ToList();
            if (changePasswordActions?.Count > 0)
            {
                if (changePasswordActions[0].IOActionData is DeviceCredentialsData credentialsData)
                {
                    _Log?.DebugEvent(LogScenarioEvent.UpdateChangePasswordOperation, "Updating SSH Credentials for Change Password Action {Device}:{IpAddress}", DevicePhysicalAddress, DeviceIpAddress);
                    cliCredentials.UserIdentifier = credentialsData.UserName;
                    cliCredentials.Password = credentialsData.OldPassword;

                    if (_DeviceOsType.Equals(OSType.Ios))
                    {
                        credentialsData.Role = AdministratorRole;
                    }
                    else
                    {
                        credentialsData.Role = AdminRole;
                    }
                }

            }

        }

        /// <summary>
        /// To add operations to request.
        /// </summary>
        private bool AddOperationsToRequest(IList<(IOActionName ioActionName, IIOActionData actionData)> actions, IOActionState actionState)
        {
            // For each action, either starts tracking it or resumes its tracked progress. It then
            // adds the chosen implementation's operation to the request.
            foreach (var ioActionData in actions)
            {
                // Matched by name only. A match means this is a retry, and the existing progress
                // decides which implementation runs.
                var pendingActions = _PendingIOActions.Where(x => x.ActionName.Equals(ioActionData.ioActionName)).ToList<IOActionProgress>();

                IIOAction ioAction = null;
                if (pendingActions.Count <= 0)
                {
                    // Candidate implementations for this OS, family, type and action. Index 0 is
                    // tried first and later indices serve as next-priority fallbacks. An action
                    // with none is not tracked and adds no operation.
                    var processSpecificIOActions = IOActionsMeta.GetIOActions(_DeviceOsType, _DeviceFamily, _IOActionType, ioActionData.ioActionName);
                    var pendingAction = new IOActionProgress(_IOActionType, ioActionData.ioActionName, processSpecificIOActions, actionState, ioActionData.actionData, 0);
                    //Get first action
                    if (processSpecificIOActions.Count != 0)
                    {
                        _PendingIOActions.Add(pendingAction);
                        ioAction = processSpecificIOActions[0];
                    }
                }
                else
                {
                    // The state passed in replaces the stored one, so the retry's credentials and
                    // its tracked state agree.
                    pendingActions[0].State = actionState;
                    ioAction = pendingActions[0].GetCurrentAction();
                    _Log?.DebugEvent(LogScenarioEvent.ExecuteWithNextPriorityAction, "Executing next priority action for {Operations} {Device}:{IpAddress}", ioAction?.ActionName.ToString(), DevicePhysicalAddress, DeviceIpAddress);
                }

                // A null implementation or null operation data leaves this action out of the
                // request.
                var operation = ioAction?.GetOperationData(ioActionData.actionData);
                if (operation != null)
                {
                    // The priority type goes in as its enum name in lower case, and the priority
                    // as its integer value.
                    operation.PriorityType = PriorityData.priorityType.ToString().ToLower();
                    operation.PriorityValue = (int)PriorityData.priority;
                    _IORequest.ForOperation(operation);
                }
            }

            // True when at least one operation went in; a null or empty list gives false.
            if (_IORequest.Operations?.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Receives results for every manager subscribed to the IO service. Results for another
        /// device address or session are ignored.
        /// </summary>
        private void IoActionResultHandler(IOActionResultData actionResultdata)
        {
            lock (_OperationLock)
            {
                if (!DeviceIpAddress.Equals(actionResultdata.DeviceIdentifier) || !actionResultdata.OperationsIdentifier.Equals(_OperationManagerIdentifier))
                {
                    _Log?.VerboseEvent(LogScenarioEvent.DiscardActionResult, "Ignoring Action Result {Operations}:{IPAddress}:{SessionIdentifier} in Operation Manager {Device}:{IpAddress}", actionResultdata.ActionName.ToString(), actionResultdata.DeviceIdentifier, actionResultdata.OperationsIdentifier, DevicePhysicalAddress, DeviceIpAddress);
                    return;
                }

                _Log?.DebugEvent(LogScenarioEvent.ActionResultReceptionVerbose, "Received Action Result  for {Operations} in Operation Manager {Device}:{IpAddress}", actionResultdata.ActionName.ToString(), DevicePhysicalAddress, DeviceIpAddress);

                if (_PendingIOActions?.Count > 0)
                {
                    // The result's action name is mapped back to a type and name to find the
                    // tracked action. A result with no tracked match changes nothing.
                    var ioActionInformation = IOActionsMeta.GetIOActionInformation(actionResultdata.ActionName);
                    var processedAction = _PendingIOActions.FirstOrDefault(x => x.ActionType.Equals(ioActionInformation.actionType) && x.ActionName.Equals(ioActionInformation.actionName));
                    if (processedAction != null)
                    {
                        HandleIOActionResult(processedAction, actionResultdata);
                    }
                }

                // The handler moves to the next group only when every tracked action has a final
                // result. A retry keeps its entry, so the wait continues.
                if (_PendingIOActions?.Count == 0)
                {
                    CheckNextAvailableActions();
                }
            }
        }

        /// <summary>
        /// Raises OperationCompleted before clearing state and unsubscribing. Once the callback is
        /// cleared, no further results reach the caller.
        /// </summary>
        private void CompleteOperation()
        {
            _Log?.DebugEvent(LogScenarioEvent.CompleteOperationManagerOperation, "for {Device}:{IpAddress}", DevicePhysicalAddress, DeviceIpAddress);
            OperationCompleted?.Invoke(DevicePhysicalAddress);
            _PendingIOActions?.Clear();
            _IOService.RemoveActionStatusListener(IoActionResultHandler);
            _IOActionResultCallback = null;
        }

        /// <summary>
        /// Success finishes the action. A failure under non-default credentials is retried with
        /// defaults, except for SetPasswordConfig. A failure under defaults, or for
        /// SetPasswordConfig, moves to the next implementation; with none left, the action finishes
        /// as Failed. Any other status leaves the action pending with no further step.
        /// </summary>
        private void HandleIOActionResult(IOActionProgress processedAction, IOActionResultData resultData)
        {
            bool completeOperation = false;
            if (resultData.Status.Equals(NetworkActionStatus.Success))
            {
                _Log?.DebugEvent(LogScenarioEvent.ActionResultReceptionVerbose, "Received Success Result for {Operations} Operation Manager {Device}:{IpAddress}", resultData.ActionName, DevicePhysicalAddress, DeviceIpAddress);
                completeOperation = true;
            }
            else if (resultData.Status.Equals(NetworkActionStatus.Failure))
            {
                //check if executed with non default credentials
                if (processedAction.State.Equals(IOActionState.ExecuteWithNonDefaultCredentials))
                {
                    if (!processedAction.ActionName.Equals(IOActionName.SetPasswordConfig))
                    {
                        ExecuteActionWithDefaultCredentials(processedAction);
                        return;
                    }
                }

                // Example with two implementations and non-default credentials available: index 0
                // non-default fails, then index 0 default fails, then index 1 non-default fails,
                // then index 1 default fails. No implementation remains after that, so Failed is
                // reported.
                if (CheckAndExecuteNextPriorityAction(processedAction))
                {
                    return;
                }
                else
                {
                    completeOperation = true;
                }
            }

            if (completeOperation)
            {
                //Post processing of Actions
                lock (_OperationLock)
                {
                    // Uses the same type-name form sent while processing, e.g.
                    // "Set-ConfigureNetwork", so the final Completed or Failed status lines up
                    // with the earlier ones.
                    var configType = $"{processedAction.ActionType}-{processedAction.ActionName}";
                    var configStatus = resultData.Status.Equals(NetworkActionStatus.Success) ? ConfigStatusType.Completed : ConfigStatusType.Failed;
                    ServiceUtilities.ConfigurationsStatusService?.SendConfigruationStatus(new DeviceConfigurationStatus
                    {
                        OperationsIdentifier = _OperationManagerIdentifier,
                        StatusType = configStatus,
                        ConfigurationType = configType,

                        DevicePhysicalAddress = DevicePhysicalAddress,
                        DeviceIpAddress = DeviceIpAddress
                    });

                    _Log?.DebugEvent(LogScenarioEvent.CompleteAction, "{Operation} {Result} for {Device}:{IpAddress}", configType, configStatus, DevicePhysicalAddress, DeviceIpAddress);

                    // Both checks act on success only. They run before the entry is removed, so
                    // the new address or credentials apply to later groups.
                    CheckDeviceIdentifierChanged(processedAction, resultData);
                    CheckDeviceCredentialsChanged(processedAction, resultData);

                    // The caller gets the result before the entry is removed. Removal is what lets
                    // the handler advance once the list is empty.
                    _IOActionResultCallback?.Invoke(DevicePhysicalAddress, resultData);
                    _PendingIOActions.Remove(processedAction);
                }
            }
        }

        /// <summary>
        /// Keeps the same implementation index and resends just this action. ExecuteInternal finds
        /// the existing progress and applies the default state to it.
        /// </summary>
        private void ExecuteActionWithDefaultCredentials(IOActionProgress processedAction)
        {
            var configType = $"{processedAction.ActionType}-{processedAction.ActionName}";
            _Log?.InfoEvent(LogScenarioEvent.RetryActionWithException, "Retrying {Operation} with Default Credentials for {Device}:{IpAddress}",
                configType, DevicePhysicalAddress, DeviceIpAddress);

            processedAction.State = IOActionState.ExecuteWithDefaultCredentials;
            var queue = new List<(IOActionName, IIOActionData)> { new ValueTuple<IOActionName, IIOActionData>(processedAction.ActionName, processedAction.ActionData) };
            ExecuteInternal(queue, processedAction.State);
        }

        /// <summary>
        /// Advances the index under the lock. When GetCurrentAction yields an implementation there,
        /// the state resets to the initial choice, so the next implementation again starts with
        /// non-default credentials if they exist. Otherwise it returns false and the index stays
        /// advanced.
        /// </summary>
        private bool CheckAndExecuteNextPriorityAction(IOActionProgress processedAction)
        {
            bool executeNextPriority = false;
            lock (_OperationLock)
            {
                processedAction.CurrentIOActionIndex++;
                //Execute next priority level 
                if (processedAction.GetCurrentAction() != null)
                {
                    processedAction.State = GetInitialActionState();
                    executeNextPriority = true;
                }
            }

            if (executeNextPriority)
            {
                var queue = new List<(IOActionName, IIOActionData)> { new ValueTuple<IOActionName, IIOActionData>(processedAction.ActionName, processedAction.ActionData) };
                _Log?.InfoEvent(LogScenarioEvent.ExecuteWithNextPriorityAction, "Retrying {Operation} with next priority for {Device}:{IpAddress}", processedAction.ActionName, DevicePhysicalAddress, DeviceIpAddress);
                ExecuteInternal(queue, processedAction.State);
                return true;
            }
            return false;
        }

        /// <summary>
        /// On a successful ConfigureNetwork, a non-empty "IPAddress" parameter becomes the new
        /// DeviceIpAddress; if several appear, the last non-empty one wins. Later requests and the
        /// result filter then use the new address.
        /// </summary>
        private void CheckDeviceIdentifierChanged(IOActionProgress processedAction, IOActionResultData resultData)
        {
            if (processedAction == null)
            {
                return;
            }

            if (resultData.Status.Equals(NetworkActionStatus.Success))
            {
                if (processedAction.ActionName.Equals(IOActionName.ConfigureNetwork))
                {
                    var parameters = processedAction.ActionData.GetActionParameters();

                    if (parameters == null)
                    {
                        return;
                    }

                    foreach (var parameter in parameters)
                    {
                        if (parameter.Name.Equals("IPAddress"))
                        {
                            var ipAddress = parameter.Value;
                            if (!string.IsNullOrEmpty(ipAddress))
                            {
                                DeviceIpAddress = ipAddress;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On a successful SetPasswordConfig, non-empty "User name" and "Password" parameters are
        /// kept for later requests. Each is updated on its own, so an empty value keeps the
        /// previous one.
        /// </summary>
        private void CheckDeviceCredentialsChanged(IOActionProgress processedAction, IOActionResultData resultData)
        {
            if (processedAction == null)
            {
                return;
            }

            if (resultData.Status.Equals(NetworkActionStatus.Success))
            {
                if (processedAction.ActionName.Equals(IOActionName.SetPasswordConfig))
                {
                    var parameters = processedAction.ActionData.GetActionParameters();

                    if (parameters == null)
                    {
                        return;
                    }

                    foreach (var parameter in parameters)
                    {
                        if (parameter.Name.Equals("User name"))
                        {
                            var userName = parameter.Value;
                            if (!string.IsNullOrEmpty(userName))
                            {
                                ChangedDeviceSshUserName = userName;
                            }
                        }
                        if (parameter.Name.Equals("Password"))
                        {
                            var password = parameter.Value;
                            if (!string.IsNullOrEmpty(password))
                            {
                                ChangedDeviceSshPassword = password;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps the state to the service's default or non-default SNMP set. Any other state yields
        /// a newly constructed SnmpCredentials.
        /// </summary>
        private SnmpCredentials GetSnmpCredentials(IOActionState actionState)
        {
            switch (actionState)
            {
                case IOActionState.ExecuteWithDefaultCredentials:
                    return _IOService.DeviceCredentialService.GetDefaultSnmpCredentials();
                case IOActionState.ExecuteWithNonDefaultCredentials:
                    return _IOService.DeviceCredentialService.GetNonDefaultSnmpCredentials();
            }
            return new SnmpCredentials();
        }

        /// <summary>
        /// Same mapping for SSH. Any other state gets credentials constructed with AdminRole passed
        /// for both arguments.
        /// </summary>
        private SshCredentials GetSshCredentials(IOActionState actionState)
        {
            switch (actionState)
            {
                case IOActionState.ExecuteWithDefaultCredentials:
                    return _IOService.DeviceCredentialService.GetDefaultSshCredentials();
                case IOActionState.ExecuteWithNonDefaultCredentials:
                    return _IOService.DeviceCredentialService.GetNonDefaultSshCredentials();
            }
            return new SshCredentials(AdminRole, AdminRole);
        }
    }
}
