/*
 * Runs one device's list of operations in batches and reports each result to the parent actor. A
 * PerformOperations message switches the actor to its status-receiving behavior, loads the queue
 * and starts the first batch; for each operation in a batch, a child operation actor is requested
 * from DeviceOperationActorFactory. Each status reply marks its entry in _CurrentOperationsStatus
 * and is relayed to the parent; once no entry is pending, the next batch starts. When the queue
 * yields no batch, the parent gets DeviceOperationsCompleted and the actor stops itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Akka.Actor;

using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.ActorSystem
{
    /// <inheritdoc />
    public class DeviceActor : BaseActor
    {
        private readonly IDevice _Device;
        private readonly OperationsQueue _OperationsQueue;
        /// <summary>
        /// Maps each started operation to whether its status has arrived (false while pending, true
        /// once reported). Entries are never removed, so earlier batches stay true and only the
        /// current batch's false entries hold back the next batch.
        /// </summary>
        private IDictionary<DeviceOperation, bool> _CurrentOperationsStatus;

        /// <summary>
        /// Creates an Instance of <see cref="DeviceActor"/>
        /// </summary>
        /// <param name="device">Device Information to create the actor for</param>
        public DeviceActor(IDevice device)
        {
            _Log = ActorSystemServices.LoggerService?.EventLogger?.ForClass<DeviceActor>();
            _Device = device;
            _CurrentOperationsStatus = new Dictionary<DeviceOperation, bool>();
            _OperationsQueue = new OperationsQueue();
            Become(ReceiveOpertions);
        }

        private void ReceiveOpertions()
        {
            Receive<PerformOperations>((PerformOperations msg) =>
            {
                this.LogMessageReceived();
                PerformDeviceOperations(msg.DeviceOperations);
            });
        }

        private void PerformDeviceOperations(IList<DeviceOperation> deviceOperations)
        {
            // The behavior is switched first. Later PerformOperations messages are then no longer
            // handled, while status messages, including the failure this actor sends itself, are.
            Become(ReceiveOperationStatuses);
            // An empty list notifies completion here once. A null list skips this check.
            if (deviceOperations != null && deviceOperations.Count <= 0)
            {
                NotifyDeviceOperationsCompleted();
                return;
            }

            _Log?.DebugEvent(LogScenarioEvent.Misc, $"Initializing Operations Queue for {{Device}}", _Device.MacAddress);
            _OperationsQueue.InitializeOperations(deviceOperations);

            CheckAndExecuteNextAvailableDeviceOperations();
        }

        private void CheckAndExecuteNextAvailableDeviceOperations()
        {
            // Each call takes the next batch of operations to run together. A null result means
            // nothing is left and ends the actor.
            IList<DeviceOperation> nextAvailableOperation = _OperationsQueue?.GetNextAvilableOperations();

            if (nextAvailableOperation == null)
            {
                NotifyDeviceOperationsCompleted();
                return;
            }

            _Log?.InfoEvent(LogScenarioEvent.StartNewOperation, $"for {{Device}}", _Device.MacAddress);

            foreach (DeviceOperation deviceOperation in nextAvailableOperation)
            {
                IActorRef operationActor = DeviceOperationActorFactory.GetOperationActor(Context, deviceOperation);
                // When no actor type is registered for the operation, a warning is logged and the
                // operation is reported below as failed, so its batch still finishes.
                if (operationActor == null)
                {
                    _Log?.WarningEvent(LogScenarioEvent.Misc, $"{{ActorCreationStatus}} for {{Operation}} on {{Device}}", "ActorCreationFailed", $"{deviceOperation?.OperationType}-{deviceOperation?.OperationName}", _Device.MacAddress);
                }
                else
                {
                    _Log?.DebugEvent(LogScenarioEvent.Misc, $"Created {{Event}} Actor {{Name}}", "OperationActor", operationActor.Path.Name);
                }

                _Log?.InfoEvent(LogScenarioEvent.FoundNextAvailableOperation, $"{{Operation}} on {{Device}}", $"{deviceOperation?.OperationType}-{deviceOperation?.OperationName}", _Device.MacAddress);
                // Dictionary.Add throws if an equal operation is already a key, including one left
                // from an earlier batch.
                _CurrentOperationsStatus.Add(deviceOperation, false);
                // Initialize must precede Start: an operation actor accepts
                // StartOperationExecution only after InitializeDeviceOperation has moved it out of
                // its first behavior.
                operationActor?.Tell(new InitializeDeviceOperation(deviceOperation));
                operationActor?.Tell(new StartOperationExecution());
                // The failure is sent as a message, so it is processed only after the whole batch
                // has been entered as pending. Handling it inline could find every entry true too
                // early and start the next batch in the middle of this loop.
                if (operationActor == null) Self.Tell(new DeviceOperationStatus(DeviceStatusType.OperationFailed, new IOActionResultData { Status = NetworkActionStatus.Failure, DeviceIdentifier = _Device.IpConfiguration?.IpAddress }, deviceOperation, true));
            }
        }

        private void ReceiveOperationStatuses()
        {
            Receive<DeviceOperationStatus>((DeviceOperationStatus msg) =>
            {
                this.LogMessageReceived();
                HandleOperationResult(msg.DeviceStatusType, msg.Status, msg.Operation, msg.RequireNotification);
            });

            Receive<DeviceTaskStatus>((DeviceTaskStatus msg) =>
            {
                this.LogMessageReceived();
                HandleDeviceTaskStatus(msg);
            });
        }

        private void HandleOperationResult(DeviceStatusType statusType, NetworkActionStatus operationStatus, DeviceOperation operation, bool requireNotification)
        {
            // For a batch A, B: after A's status the map is {A: true, B: false}, so nothing new
            // starts; after B's status all entries are true and the next batch is requested. The
            // indexer also adds an operation that was not yet a key.
            _CurrentOperationsStatus[operation] = true;
            if (operationStatus.Equals(NetworkActionStatus.Successful))
            {
                // Only a successful result writes its data back onto the operation's device.
                operation.Data?.UpdateDevice(operation.Device);
            }

            // Reassigns the shared logger, so later entries, including the completion entry, carry
            // this operation's session.
            _Log = _Log.ForSession(operation.OperationIdentifier);
            _Log?.InfoEvent(operationStatus.Equals(NetworkActionStatus.Successful) ? LogScenarioEvent.OperationSuccessful : LogScenarioEvent.OperationFailed, $"{{StatusType}} {{StatusResult}} for {{Operation}} on {{Device}}", statusType, operationStatus, $"{operation.OperationType}-{operation.OperationName}", _Device.MacAddress);

            // Every result, pass or fail, is reported to the parent, with the notification flag
            // passed through from the operation actor.
            Context.Parent.Tell(new DeviceStatus(operation.Device.MacAddress, statusType, "", "", false) { RequireNotification = requireNotification });

            // The next batch starts only when no operation of the current one is still pending.
            bool allOperationsExecuted = !_CurrentOperationsStatus.Any(x => x.Value.Equals(false));
            if (allOperationsExecuted)
            {
                CheckAndExecuteNextAvailableDeviceOperations();
            }
        }

        private void NotifyDeviceOperationsCompleted()
        {
            Context.Parent.Tell(new DeviceOperationsCompleted(_Device.MacAddress));
            _Log?.InfoEvent(LogScenarioEvent.OperationsComplete, $"for {{Device}}", _Device.MacAddress);
            // The PoisonPill is queued behind messages already in the mailbox, and stopping this
            // actor also stops its operation children.
            Self.Tell(PoisonPill.Instance);
        }

        /// <summary>
        /// Override this Method to change the behaviour for Forwarding internal operations to downstream actors
        /// </summary>
        /// <param name="deviceStatus">operation to be forward</param>
        protected virtual void HandleDeviceTaskStatus(DeviceTaskStatus deviceStatus)
        {
            Context.Parent.Tell(deviceStatus);
        }
    }
}
