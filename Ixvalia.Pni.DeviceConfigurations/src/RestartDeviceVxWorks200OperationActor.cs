/*
 * Restarts a VxWorks200 device with a single SNMP task actor under the RunAll strategy; the child
 * name joins MAC address, operation identifier and task type with colons, as in
 * mac:opId:RestartDeviceVxWorks200SnmpTaskActor.
 */
using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.DeviceConfigurations
{
    public class RestartDeviceVxWorks200OperationActor : RestartDeviceOperationActor
    {

        protected override void Initialize()
        {
            _TaskActors.Add(GlobalActorsStage.CreateActor<RestartDeviceVxWorks200SnmpTaskActor>(Context, () => new RestartDeviceVxWorks200SnmpTaskActor(_Operation), _Operation.Device.MacAddress + ":" + _Operation.OperationIdentifier + ":" + nameof(RestartDeviceVxWorks200SnmpTaskActor)));
        }

        public RestartDeviceVxWorks200OperationActor() : base(TaskExecutionStrategy.RunAll)
        {
        }
    }
}
