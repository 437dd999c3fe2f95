/*
 * Restarts a ROX2 device with a single NETCONF task actor under the RunAll strategy; the child
 * name joins MAC address, operation identifier and task type with colons, as in
 * mac:opId:RestartDeviceRox2NetConfTaskActor.
 */
using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.DeviceConfigurations
{
    public class RestartDeviceRox2OperationActor : RestartDeviceOperationActor
    {

        protected override void Initialize()
        {
            _TaskActors.Add(GlobalActorsStage.CreateActor<RestartDeviceRox2NetConfTaskActor>(Context, () => new RestartDeviceRox2NetConfTaskActor(_Operation), _Operation.Device.MacAddress + ":" + _Operation.OperationIdentifier + ":" + nameof(RestartDeviceRox2NetConfTaskActor)));
        }

        public RestartDeviceRox2OperationActor() : base(TaskExecutionStrategy.RunAll)
        {
        }
    }
}
