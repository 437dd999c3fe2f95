/*
 * Operation actor that creates one SNMP task actor for a device-family query, choosing it by the
 * operation's name.
 */
using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.DeviceInformationModel
{
    public class GetDeviceFamilyDeviceOperationActor : DeviceOperationWithDefinedTaskExecutionActor
    {
        /// <summary>
        /// TaskPerDevice is handed to the base execution strategy.
        /// </summary>
        public GetDeviceFamilyDeviceOperationActor() : base(TaskExecutionStrategy.TaskPerDevice)
        {
        }

        /// <summary>
        /// Initialize the current request - create appropriate task actor
        /// </summary>
        protected override void Initialize()
        {
            // The two checks are independent. An operation whose name matches neither creates no
            // task actor. The Scalance actor name appends a new GUID, so each creation gets a
            // distinct name even for the same MAC.
            if (_Operation.OperationName.Equals(DeviceOperationName.GetScalanceDeviceFamily))
            {
                _TaskActors.Add(GlobalActorsStage.CreateActor(Context, () => new GetScalenceDeviceFamilySnmpTaskActor(_Operation), _Operation.Device.MacAddress+System.Guid.NewGuid().ToString() + ":GetScalenceDeviceFamilySnmpTaskActor"));
            }

            if (_Operation.OperationName.Equals(DeviceOperationName.GetNornedexDeviceFamily))
            {
                // The Nornedex actor name is built from the MAC and the operation identifier
                // instead of a GUID.
                _TaskActors.Add(GlobalActorsStage.CreateActor(Context, () => new GetNornedexDeviceFamilySnmpTaskActor(_Operation), _Operation.Device.MacAddress + ":" + _Operation.OperationIdentifier + ":GetNornedexDeviceFamilySnmpTaskActor"));
            }
        }

    }
}
