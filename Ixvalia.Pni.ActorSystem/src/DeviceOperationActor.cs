using System;

using Akka.Actor;

using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.ActorSystem
{
    /// <inheritdoc />
    public abstract class DeviceOperationActor : BaseActor
    {
        /// <summary>
        /// ActorRef to the actor which started this actor
        /// </summary>
        protected IActorRef _DeviceActor { get; set; }

        /// <summary>
        /// Progress Status to be used by the operation actor.
        /// </summary>
        protected DeviceStatusType ProgressSatus { get; set; }

        /// <summary>
        /// Pass status to be used by the operation actor.
        /// </summary>
        protected DeviceStatusType PassStatus { get; set; }

        /// <summary>
        /// Fail status to be used by the operation actor
        /// </summary>
        protected DeviceStatusType FailStatus { get; set; }

        /// <summary>
        /// The <see cref="DeviceOperation"/> to execute
        /// </summary>
        protected DeviceOperation _Operation { get; set; }

        /// <summary>
        /// Flag to tell the DeviceActor that we would like a device actor to notify this operation's result
        /// </summary>
        protected bool RequireNotificationOnResult { get; set; }

        /// <summary>
        /// Creates an Instance of <see cref="DeviceOperationActor"/>
        /// </summary>
        protected DeviceOperationActor()
        {
            _Log = _Log?.ForClass(GetType().Name);
            RequireNotificationOnResult = false;
            // Context.Parent is captured while building the actor, when the actor context is
            // available.
            _DeviceActor = Context.Parent;
            // The actor starts by waiting for InitializeDeviceOperation; other messages are
            // unhandled until then.
            Become(NotStarted);
        }

        private void NotStarted()
        {
            Receive((InitializeDeviceOperation msg) =>
            {
                this.LogMessageReceived();
                // The operation has to be set before Initialize runs, because later handlers and
                // logs read _Operation.
                _Operation = msg.Operation;
                _Log = _Log?.ForScenario(msg.Operation?.Device?.Scenario)?.ForSession(msg.Operation?.OperationIdentifier);
                Initialize();
                Become(Initialized);
            });
        }

        /// <summary>
        /// Override this method to provide initialized state and wait for the actor to receive Start Execution message
        /// </summary>
        protected virtual void Initialized()
        {
            // Start is handled only after initialization; a StartOperationExecution sent earlier
            // is unhandled.
            Receive((StartOperationExecution msg) =>
            {
                this.LogMessageReceived();
                StartExecution();
            });
        }

        /// <summary>
        /// Override this method to handle the case before task execution is completed
        /// </summary>
        protected virtual void TaskRunning()
        {
            // Subclasses must Become this state once execution starts, or network results and task
            // statuses are not handled.
            Receive((NetworkActionResult msg) =>
            {
                this.LogMessageReceived();
                HandleNetworkActionResult(msg.ActionResultData);
            });

            Receive((DeviceTaskStatus msg) =>
            {
                this.LogMessageReceived();
                HandleDeviceTaskStatus(msg);
            });
        }

        /// <summary>
        /// Override this method to provide a default behaviour for Final result
        /// </summary>
        /// <param name="ioActionResultData">Task Result</param>
        protected virtual void HandleOperationCompleted(INetworkActionResultData ioActionResultData)
        {
            // Any status other than Successful counts as failure, and the result is mapped to this
            // actor's PassStatus or FailStatus.
            var resultStatusType = ioActionResultData.Status.Equals(NetworkActionStatus.Successful) ? PassStatus : FailStatus;
            _Log?.DebugEvent(LogScenarioEvent.Misc, $"Sending operation {{Status}} {{Operation}} on {{Device}}: NotificationNeeded {{RequireNotification}}", resultStatusType, $"{_Operation?.OperationType}-{_Operation?.OperationName}", _Operation?.Device?.MacAddress, RequireNotificationOnResult);

            // Self is passed as sender so the parent can tell which child reported. The actor
            // stops right after sending its single result.
            Context.Parent.Tell(new DeviceOperationStatus(resultStatusType, ioActionResultData, _Operation, RequireNotificationOnResult), Self);
            Self.Tell(PoisonPill.Instance);
        }

        /// <summary>
        /// Override this Method to change the behaviour for Forwarding internal operations
        /// </summary>
        /// <param name="deviceStatus">operation to be forward</param>
        protected virtual void HandleDeviceTaskStatus(DeviceTaskStatus deviceStatus)
        {
            // The incoming status is changed in place to this operation's progress status before
            // it is forwarded.
            deviceStatus.Status.Status = ProgressSatus;
            Context.Parent.Tell(deviceStatus);
        }

        #region need to implement

        /// <summary>
        /// Implement this correctly to create the Initializing Behavior
        /// </summary>
        protected abstract void Initialize();

        /// <summary>
        /// Implement this correctly to start getting the IInfo
        /// </summary>
        protected abstract void StartExecution();

        /// <summary>
        /// Implement this correctly to create the InternalInformationRunning Behavior
        /// </summary>
        protected abstract void HandleNetworkActionResult(INetworkActionResultData actionData);
        #endregion need to implement
    }
}
