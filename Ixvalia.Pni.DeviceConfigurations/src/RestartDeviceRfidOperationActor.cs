/*
 * Restarts an RFID device with one task actor under the RunAll strategy; the task passes the IO
 * action SetActivationNRestart_RC and family Any to RestartDeviceTaskActor.
 */
using Akka.Actor;
using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.IO.Common;

namespace Ixvalia.Pni.DeviceConfigurations
{
    public class RestartDeviceRfidHttpsTaskActor : RestartDeviceTaskActor
    {
        public const string IoActionName = "SetActivationNRestart_RC";
        public const string DeviceFamily = "Any";

        public RestartDeviceRfidHttpsTaskActor(DeviceOperation operation) : base(operation, IoActionName, DeviceFamily)
        {
        }

    }

    public class RestartDeviceRfidOperationActor : RestartDeviceOperationActor
    {
        /// <summary>
        /// Appended to the device MAC address to name the child; unlike the other restart
        /// operations it leaves out the operation identifier, so the name depends only on the
        /// device.
        /// </summary>
        private const string TaskActorName = ":RestartDeviceRfidHttpsTaskActor";

        protected override void Initialize()
        {
            _TaskActors.Add(GlobalActorsStage.CreateActor<RestartDeviceRfidHttpsTaskActor>(Context, () => new RestartDeviceRfidHttpsTaskActor(_Operation), _Operation.Device.MacAddress + TaskActorName));

        }

        public RestartDeviceRfidOperationActor() : base(TaskExecutionStrategy.RunAll)
        {
        }
    }
}
