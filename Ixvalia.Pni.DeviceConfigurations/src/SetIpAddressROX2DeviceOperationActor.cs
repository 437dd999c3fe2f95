/*
 * Sets the IP address of a ROX2 device by running one NETCONF task actor under the RunSingle
 * strategy, its child name built from the device MAC address, operation identifier and task type.
 */
using Akka.Actor;
using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.DeviceInformationModel;
using Ixvalia.Pni.IO.Common;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.DeviceConfigurations
{
    public class SetIpAddressROX2DeviceOperationActor : DeviceOperationWithDefinedTaskExecutionActor
    {
        public SetIpAddressROX2DeviceOperationActor() : base (TaskExecutionStrategy.RunSingle)
        {
            // Choose the status values reported for a passed, failed and in-progress IP change;
            // ProgressSatus is the same property the restart actors write into forwarded statuses.
            PassStatus = DeviceStatusType.PASS;
            FailStatus = DeviceStatusType.OperationFailed;
            ProgressSatus = DeviceStatusType.INPROGRESS;
        }

        protected override void Initialize()
        {
            // Creating our tasks
            _TaskActors.Add(GlobalActorsStage.CreateActor<SetIpAddressROX2NetConfOperationTaskActor>(Context, () => new SetIpAddressROX2NetConfOperationTaskActor(_Operation), _Operation.Device.MacAddress + ":" + _Operation.OperationIdentifier + ":" + nameof(SetIpAddressROX2NetConfOperationTaskActor)));
        }

    }
}
