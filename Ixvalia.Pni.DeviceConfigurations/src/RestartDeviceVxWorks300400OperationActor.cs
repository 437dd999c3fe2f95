/*
 * Restarts a VxWorks300400 device with a single SNMP task actor under the RunAll strategy; the
 * child name joins MAC address, operation identifier and task type with colons, as in
 * mac:opId:RestartDeviceVxWorks300400SnmpTaskActor.
 */
using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.DeviceConfigurations
{
    public class RestartDeviceVxWorks300400OperationActor : RestartDeviceOperationActor
    {

        protected override void Initialize()
        {
            _TaskActors.Add(GlobalActorsStage.CreateActor<RestartDeviceVxWorks300400SnmpTaskActor>(Context, () => new RestartDeviceVxWorks300400SnmpTaskActor(_Operation), _Operation.Device.MacAddress + ":" + _Operation.OperationIdentifier + ":" + nameof(RestartDeviceVxWorks300400SnmpTaskActor)));
        }

        public RestartDeviceVxWorks300400OperationActor() : base(TaskExecutionStrategy.RunAll)
        {
        }
    }
}
