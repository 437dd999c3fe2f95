/*
 * Runs one device action inside an Akka actor as an ordered list of credential steps. An
 * ExecuteTask message marks the actor active and starts the first step through ExecuteInternal,
 * which derived classes override. Each matching NetworkActionResult then either starts the next
 * step or ends the task. On success, or when no step is left, the actor reports the outcome to its
 * parent, unsubscribes from the IO service actor and stops itself. One cursor over _ExecutionSteps
 * hands out the steps, and the credential helpers pick SNMP or SSH credentials per step and prune
 * steps after an authentication failure.
 */
using Akka.Actor;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.IO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// Only three distinct values exist and every other name is an alias, so Setup, Completed and
    /// the like compare equal to None, while names such as Login or CleanUp compare equal to a
    /// credential step.
    /// </summary>
    public enum IOTaskStepType
    {
        None,
        ExecuteWithNonDefaultCredentials,
        ExecuteWithDefaultCredentials,
        /// <summary>
        /// Because Setup equals None, a step list that starts with Setup makes Execute stop at
        /// once.
        /// </summary>
        Setup = None,
        NotInitialized = None,
        Communicate = None,
        Completed = None,
        Login = ExecuteWithNonDefaultCredentials,
        NonDefaultCredentials = ExecuteWithNonDefaultCredentials,
        UpdateLoginCredentials = ExecuteWithNonDefaultCredentials,
        CleanUp = ExecuteWithDefaultCredentials,
        DefaultCredentials = ExecuteWithDefaultCredentials,
        EndHandling = ExecuteWithDefaultCredentials
    }

    /// <summary>
    /// Subclasses supply the per-step work through ExecuteInternal and may override result matching
    /// and the choice of SSH credentials.
    /// </summary>
    public class DeviceOperationTaskActor : DeviceBaseOperationTaskActor
    {
        #region Attribtues

        /// <summary>
        /// Prefix of the status description sent to the parent, completed with TaskSuccessMessage
        /// or TaskFailureMessage, so a task named X reports XSuccess or XFail.
        /// </summary>
        protected string TaskNameInternal { get; set; }
        /// <summary>
        /// Passed as RequireNotification on the DeviceTaskStatus sent when the task ends.
        /// </summary>
        protected bool RequireNotificationOnResult { get; set; }
        protected DeviceOperation _Operation { get; set; }
        /// <summary>
        /// False until ExecuteTask arrives; results received before that are logged and dropped.
        /// </summary>
        protected bool IsActive { get; set; }
        /// <summary>
        /// Compared with IOActionResultData.ActionName to pick out results that belong to this
        /// task.
        /// </summary>
        protected string ActionName { get; }
        protected const string TaskFailureMessage = "Fail";
        protected const string TaskSuccessMessage = "Success";
        /// <summary>
        /// Position of the next step to hand out. Only GetNextAvailableStep advances it and nothing
        /// resets it, so each list entry is consumed once.
        /// </summary>
        protected int _CurrentExecutionStepIndex { get; private set; }
        /// <summary>
        /// Starts empty; if it stays empty, Execute returns without running anything.
        /// </summary>
        protected IList<IOTaskStepType> _ExecutionSteps { get; }
        /// <summary>
        /// Set to the AuthenticationFailure text when the non-default credential step fails
        /// authentication; CheckIfValidErrorNotification compares against it.
        /// </summary>
        protected string NonDefaultErrorMessage { get; set; }

        #endregion Attribtues

        #region Constructor

        public DeviceOperationTaskActor(string actionName, DeviceOperation operation)
        {
            _Operation = operation;
            IsActive = false;
            ActionName = actionName;
            _ExecutionSteps = new List<IOTaskStepType>();
            NonDefaultErrorMessage = string.Empty;
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Registers the two handlers of the ready state: ExecuteTask starts the first step and
        /// NetworkActionResult drives every later step.
        /// </summary>
        protected void ReadyForExecutionState()
        {
            Receive<ExecuteTask>(msg =>
            {
                this.LogMessageReceived<ExecuteTask>();
                Execute();
            });

            Receive<NetworkActionResult>(msg =>
            {
                this.LogMessageReceived<NetworkActionResult>();
                HandleNetworkActionResult(msg.ActionResultData);
            });
        }

        /// <summary>
        /// Initiates the action execution
        /// </summary>
        protected virtual void Execute()
        {
            // Set before a step is picked, so later results are processed even if no step runs.
            IsActive = true;

            //Get the first step that need to be executed for this action
            var nextStep = GetNextAvailableStep();

            // None also covers its aliases, so an empty list leaves the actor active but idle.
            if (nextStep.Equals(IOTaskStepType.None))
                return;

            ExecuteInternal(nextStep);
        }

        /// <summary>
        /// This utility method, iterates through the possible execution step to be performed and provides the valid element, else returns None as the step
        /// </summary>
        /// <returns></returns>
        protected IOTaskStepType GetNextAvailableStep()
        {
            // Returns None once the cursor passes the end; with two steps, the third call yields
            // None.
            if (_CurrentExecutionStepIndex >= _ExecutionSteps.Count)
                return IOTaskStepType.None;
            // Post-increment returns the current entry and moves the cursor, so every call
            // consumes a step even when the caller then finishes instead of running it.
            return _ExecutionSteps[_CurrentExecutionStepIndex++];
        }

        /// <summary>
        /// Handles the intermittent results of the task
        /// </summary>
        /// <param name="actionResultData"></param>
        protected virtual void HandleNetworkActionResult(INetworkActionResultData actionResultData)
        {
            if (!IsActive)
            {
                _Log?.WarningEvent(LogScenarioEvent.Job, "Ignoring the ActionResultData as Task is not Active yet");
                return;
            }

            // Results for other actions or devices are dropped without moving the cursor.
            if (!ShouldHandleNetworkActionResult(actionResultData))
                return;

            //Get the next available step, if its exhausted it returns None
            var nextStep = GetNextAvailableStep();
            // The condition reduces to "status is not Success and a step remains". With steps
            // NonDefault then Default, a Fail on the first step runs Default, a second Fail finds
            // None and reports Fail, and a Success at any point reports Success.
            if (!((nextStep.Equals(IOTaskStepType.None) && actionResultData.Status.Equals(NetworkActionStatus.Fail)) || actionResultData.Status.Equals(NetworkActionStatus.Success)) && !nextStep.Equals(IOTaskStepType.None))
                ExecuteInternal(nextStep);
            else
            {
                string payloadResult;
                var ErrorInformation = string.Empty;

                // Any status other than Success, not only Fail, is reported as a failure together
                // with the result's error text.
                if (actionResultData.Status.Equals(NetworkActionStatus.Success))
                    payloadResult = TaskSuccessMessage;
                else
                {
                    payloadResult = TaskFailureMessage;
                    ErrorInformation = actionResultData.GetErrorInformation();
                    _Log?.DebugEvent(LogScenarioEvent.Job, "{TaskName} {Status} for {Device} becasue : {Reason}", TaskNameInternal, payloadResult, _Operation?.Device?.MacAddress, ErrorInformation);
                }

                //Notify the result back and stop execution
                Context.Parent.Tell(new DeviceTaskStatus(_Operation.Device.MacAddress, DeviceStatusType.NoChange, TaskNameInternal + payloadResult, ErrorInformation, RequireNotificationOnResult));
                // The parent receives the status summary first and then the raw result.
                Context.Parent.Tell(new NetworkActionResult(actionResultData));

                //Unsubscribe for network results
                GlobalActorsStage.IOServiceActor.Tell(new UnSubscribeDeviceNetworkResult());
                // A PoisonPill is queued like any other message, so messages already in the
                // mailbox ahead of it are still handled first.
                Self.Tell(PoisonPill.Instance);
            }
        }

        /// <summary>
        /// Validates the NetworkActionResult, if it as expected and decides if it has to be handled
        /// </summary>
        /// <param name="actionResultData"></param>
        /// <returns>Flag, based on which the Actionresult will be executed</returns>
        protected virtual bool ShouldHandleNetworkActionResult(INetworkActionResultData actionResultData)
        {
            // IO results must match both the action name and the device IP address, file transfer
            // results match on the MAC address alone, and any other result type is rejected.
            if (actionResultData is IOActionResultData ioResult)
            {
                if (ioResult?.ActionName.Equals(ActionName) == true && ioResult.DeviceIdentifier.Equals(_Operation.Device.IpConfiguration.IpAddress))
                    return true;
            }
            else if (actionResultData is FileTransferResult fileTransferResult)
            {
                if (fileTransferResult?.DeviceIdentifier.Equals(_Operation.Device.MacAddress) == true)
                    return true;
            }


            return false;
        }

        /// <summary>
        /// Allows the derived classes to change the credentials used in run
        /// </summary>
        /// <param name="snmpCredentials"></param>
        /// <param name="cliCredentials"></param>
        protected virtual void UpdateCredentials(ref SnmpCredentials snmpCredentials, ref SshCredentials cliCredentials) { }

        /// <summary>
        /// Executes the action for a specified state
        /// </summary>
        /// <param name="nextStepType"></param>
        protected virtual void ExecuteInternal(IOTaskStepType nextStepType) { }

        /// <summary>
        /// Gets the workflow credentials based on the action and default credentials
        /// </summary>
        /// <param name="actionState"></param>
        /// <returns></returns>
        protected SnmpCredentials GetSnmpCredentials(IOTaskStepType actionState)
        {
            // Aliases such as Login or CleanUp fall into these cases because they share values;
            // None and its aliases get a newly constructed SnmpCredentials.
            switch (actionState)
            {
                case IOTaskStepType.ExecuteWithNonDefaultCredentials:
                    return ActorSystemServices.CredentialsService.GetNonDefaultSnmpCredentials().Clone();
                case IOTaskStepType.ExecuteWithDefaultCredentials:
                    return ActorSystemServices.CredentialsService.GetDefaultSnmpCredentials().Clone();
                default:
                    return new SnmpCredentials();

            }

        }

        /// <summary>
        /// Unlike GetSnmpCredentials this is virtual, so a derived task can choose its own SSH
        /// credentials per step.
        /// </summary>
        protected virtual SshCredentials GetSshCredentials(IOTaskStepType actionState)
        {
            switch (actionState)
            {
                case IOTaskStepType.ExecuteWithNonDefaultCredentials:
                    return ActorSystemServices.CredentialsService.GetNonDefaultSshCredentials().Clone();
                case IOTaskStepType.ExecuteWithDefaultCredentials:
                    return ActorSystemServices.CredentialsService.GetDefaultSshCredentials().Clone();
                default:
                    // Outside a credential step, a fixed built-in user and password pair is used.
                    return new SshCredentials("admin", "admin");
            }
        }

        /// <summary>
        /// Acts only for file index 0, a real step and a non-empty expected message. A Fail whose
        /// error text exactly equals errorMessage removes repeat entries of the current step,
        /// records an authentication failure for the non-default step and stamps that failure on
        /// each IO result parameter. A Success on the non-default step removes repeat entries of
        /// the default step.
        /// </summary>
        protected void CheckForValidCredentials(INetworkActionResultData actionResultData, int currentFileIndex, IOTaskStepType currentTaskStep, string errorMessage)
        {
            if (actionResultData != null && currentFileIndex == 0 && !currentTaskStep.Equals(IOTaskStepType.None) && !string.IsNullOrEmpty(errorMessage))
            {
                if (actionResultData.Status.Equals(NetworkActionStatus.Fail) && actionResultData.GetErrorInformation().Equals(errorMessage, StringComparison.InvariantCulture))
                {
                    // Only later duplicates are removed; the first entry of the step stays in the
                    // list.
                    RemoveExecutionStep(currentTaskStep);
                    if (currentTaskStep.Equals(IOTaskStepType.ExecuteWithNonDefaultCredentials))
                        NonDefaultErrorMessage = FirmwareUpdateStatus.AuthenticationFailure.ToString();
                    if (actionResultData is IOActionResultData resultData)
                        resultData.Data.ToList().ForEach(param => param.ErrorDescription = FirmwareUpdateStatus.AuthenticationFailure.ToString());
                }
                if (actionResultData.Status.Equals(NetworkActionStatus.Success))
                    if (currentTaskStep.Equals(IOTaskStepType.ExecuteWithNonDefaultCredentials))
                        RemoveExecutionStep(IOTaskStepType.ExecuteWithDefaultCredentials);
            }
        }

        /// <summary>
        /// Keeps the first occurrence of step and deletes every later one, so [NonDefault, Default,
        /// NonDefault, Default] with Default becomes [NonDefault, Default, NonDefault].
        /// _CurrentExecutionStepIndex is not adjusted.
        /// </summary>
        protected void RemoveExecutionStep(IOTaskStepType step)
        {
            if (!step.Equals(IOTaskStepType.None) && _ExecutionSteps != null)
            {
                var executionSteps = _ExecutionSteps;
                var stepIndex = _ExecutionSteps.IndexOf(step);
                // Walking backwards keeps the indices still to be visited, including stepIndex,
                // valid while entries are removed.
                for (int i = executionSteps.Count - 1; i >= 0; i--)
                {
                    if (executionSteps[i].Equals(step) && i != stepIndex)
                        _ExecutionSteps.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// If a non-default step is listed and it did not fail authentication, an
        /// AuthenticationFailure message is replaced by whatever NonDefaultErrorMessage holds;
        /// otherwise errorMessage is left unchanged.
        /// </summary>
        protected void CheckIfValidErrorNotification(ref string errorMessage)
        {
            if (_ExecutionSteps.Contains(IOTaskStepType.ExecuteWithNonDefaultCredentials))
            {
                if (!NonDefaultErrorMessage.Equals(FirmwareUpdateStatus.AuthenticationFailure.ToString()))
                {
                    if (errorMessage.Equals(FirmwareUpdateStatus.AuthenticationFailure.ToString()))
                        errorMessage = NonDefaultErrorMessage;
                }
            }
        }

        #endregion Methods
    }
}
