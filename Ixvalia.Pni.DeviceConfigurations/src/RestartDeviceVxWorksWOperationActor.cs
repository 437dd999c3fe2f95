/*
 * Restarts a VxWorksW device with a single SNMP task actor under the RunAll strategy; the child
 * name joins MAC address, operation identifier and task type with colons, as in
 * mac:opId:RestartDeviceVxWorksWSnmpTaskActor.
 */
using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.DeviceConfigurations
{
    public class RestartDeviceVxWorksWOperationActor : RestartDeviceOperationActor
    {
        protected override void Initialize()
        {
            _TaskActors.Add(GlobalActorsStage.CreateActor<RestartDeviceVxWorksWSnmpTaskActor>(Context, () => new RestartDeviceVxWorksWSnmpTaskActor(_Operation), _Operation.Device.MacAddress + ":" + _Operation.OperationIdentifier + ":" + nameof(RestartDeviceVxWorksWSnmpTaskActor)));
        }

        public RestartDeviceVxWorksWOperationActor() : base (TaskExecutionStrategy.RunAll)
        {            
        }
    }
}
