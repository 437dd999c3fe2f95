/*
 * Base for operation tasks that run as requests to the shared IO service actor. The constructor
 * subscribes to network results for the device's IP address and the operation identifier and
 * appends the credential steps; PostStop and the finalizer each send the matching unsubscribe.
 * Each ExecuteInternal call reports progress to the parent, builds a fresh IORequest from that
 * step's credentials and the subclass's GetIoActionData, and sends it as a get or set operation
 * according to the operation type.
 */
using Akka.Actor;

using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// DeviceOperationTaskActor Implementation for Performing IO Operations
    /// </summary>
    public abstract class DeviceIOOperationTaskActor : DeviceOperationTaskActor
    {
        /// <summary>
        /// Replaced at every execution step, so the request assigned in the constructor is never
        /// sent.
        /// </summary>
        private IORequest _IORequest;

        /// <summary>
        /// Implement this to provide the action data for the IO request
        /// </summary>
        protected abstract IOActionData GetIoActionData();

        /// <summary>
        /// Creates an Instance of <see cref="DeviceIOOperationTaskActor"/>
        /// </summary>
        /// <param name="actionName">Operation Name</param>
        /// <param name="operation">DeviceOperation to be performed</param>
        protected DeviceIOOperationTaskActor(string actionName, DeviceOperation operation) : base(actionName, operation)
        {
            // Scopes log entries to the concrete subclass name, the operation identifier and the
            // device's scenario.
            _Log = _Log.ForClass(GetType().Name).ForSession(operation.OperationIdentifier).ForScenario(operation.Device.Scenario);
            RequireNotificationOnResult = true;
            _IORequest = new IORequest();
            // Registers for results matching the device IP and operation identifier before
            // ExecuteInternal sends any request.
            GlobalActorsStage.IOServiceActor.Tell(new SubscribeDeviceNetworkResult(operation.Device.IpConfiguration.IpAddress, operation.OperationIdentifier));

            // The non-default step, when the credentials service has such credentials, is appended
            // ahead of the default one. The steps added here are then
            // ExecuteWithNonDefaultCredentials, ExecuteWithDefaultCredentials, or only
            // ExecuteWithDefaultCredentials.
            if (ActorSystemServices.CredentialsService.HasNonDefaultCredentials)
            {
                _ExecutionSteps.Add(IOTaskStepType.ExecuteWithNonDefaultCredentials);
            }
            _ExecutionSteps.Add(IOTaskStepType.ExecuteWithDefaultCredentials);
            Become(ReadyForExecutionState);
        }

        /// <summary>
        /// Desctructor
        /// </summary>
        ~DeviceIOOperationTaskActor()
        {
            // Runs at garbage collection, not when the actor stops, separately from PostStop
            // below.
            GlobalActorsStage.IOServiceActor.Tell(new UnSubscribeDeviceNetworkResult());
        }

        /// <inheritdoc/>
        protected override void PostStop()
        {
            // Removes the subscription made in the constructor as soon as the actor stops; the IO
            // service finds it by this actor as the sender.
            GlobalActorsStage.IOServiceActor.Tell(new UnSubscribeDeviceNetworkResult());
            base.PostStop();
        }

        /// <inheritdoc/>
        protected override void ExecuteInternal(IOTaskStepType nextStepType)
        {
            // The task name has the step type appended to it with no separator.
            Context.Parent.Tell(new DeviceTaskStatus(_Operation.Device.MacAddress, DeviceStatusType.Going, TaskNameInternal + nextStepType.ToString(), "", false));
            _Log?.DebugEvent(LogScenarioEvent.Misc, $"Executing Task with {{StepType}} for {{Operation}} on {{Device}}", nextStepType, $"{_Operation?.OperationType}-{_Operation?.OperationName}", _Operation?.Device?.MacAddress);

            // A new request per step keeps devices and operations added for an earlier credential
            // attempt out of this one.
            _IORequest = new IORequest();
            AddDeviceInformationToRequest(nextStepType);
            var ioActionData = GetIoActionData();
            AddOperationInformationToRequest(ioActionData);

            switch (_Operation.OperationType)
            {
                case DeviceOperationType.Get:
                    GlobalActorsStage.IOServiceActor.Tell(new PerformIOGetOperation(_IORequest));
                    break;
                case DeviceOperationType.Configure:
                    GlobalActorsStage.IOServiceActor.Tell(new PerformIOSetOperation(_IORequest));
                    break;
                case DeviceOperationType.Reset:
                    GlobalActorsStage.IOServiceActor.Tell(new PerformIOSetOperation(_IORequest));
                    break;
                case DeviceOperationType.Restore:
                    GlobalActorsStage.IOServiceActor.Tell(new PerformIOSetOperation(_IORequest));
                    break;
                case DeviceOperationType.Backup:
                    GlobalActorsStage.IOServiceActor.Tell(new PerformIOSetOperation(_IORequest));
                    break;
                // Any other operation type sends no request.
                default:
                    break;
            }
        }

        private void AddDeviceInformationToRequest(IOTaskStepType stepType)
        {
            var deviceInformation = new DeviceInformation(_Operation.Device.IpConfiguration.IpAddress);
            var snmpCredentials = GetSnmpCredentials(stepType);
            var sshCredentials = GetSshCredentials(stepType);
            // Both credentials are passed by ref, so either object may be replaced before it is
            // attached to the device information.
            UpdateCredentials(ref snmpCredentials, ref sshCredentials);
            deviceInformation.AddSnmpCredentials(snmpCredentials);
            deviceInformation.AddSshCredentials(sshCredentials);

            // This is the same identifier the constructor subscribed with.
            _IORequest.SessionIdentifier = _Operation.OperationIdentifier;
            _IORequest.AddDevice(deviceInformation);
        }

        private void AddOperationInformationToRequest(IOActionData actionData)
        {
            // A null action data or null parameters passes null parameters to the Operation
            // through the ?. chain.
            _IORequest.ForOperation(new Operation(ActionName, actionData?.GetActionParameters()?.Get()));
        }
    }
}
