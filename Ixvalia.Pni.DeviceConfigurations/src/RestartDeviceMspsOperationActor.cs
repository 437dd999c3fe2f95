/*
 * Restarts a device through two SNMP task actors run under the RunSingle strategy: an Msps restart
 * task and, added after it, a VxWorks300400 restart task. HandleDeviceTaskStatus relabels each
 * task status as in progress and holds back any report whose description names a failure while
 * _TaskActors is still not empty, so the parent only hears of a success or of the outcome once no
 * tasks remain.
 */
using Akka.Actor;
using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;
using System;

namespace Ixvalia.Pni.DeviceConfigurations
{
    public class RestartDeviceMspsOperationActor : RestartDeviceOperationActor
    {
        public RestartDeviceMspsOperationActor() : base(TaskExecutionStrategy.RunSingle)
        {
        }

        /// <summary>
        /// Case-sensitive text whose presence in a status description marks that task as failed.
        /// </summary>
        private const string TaskFailureMessage = "Fail";

        protected override void Initialize()
        {
            // Creating our tasks
            _TaskActors.Add(GlobalActorsStage.CreateActor<RestartDeviceMspsSnmpTaskActor>(Context, () => new RestartDeviceMspsSnmpTaskActor(_Operation), _Operation.Device.MacAddress + ":" + nameof(RestartDeviceMspsSnmpTaskActor)));
            _TaskActors.Add(GlobalActorsStage.CreateActor<RestartDeviceVxWorks300400SnmpTaskActor>(Context, () => new RestartDeviceVxWorks300400SnmpTaskActor(_Operation), _Operation.Device.MacAddress + ":" + nameof(RestartDeviceVxWorks300400SnmpTaskActor)));
        }

        //We override this method to handle our fallback
        protected override void HandleDeviceTaskStatus(DeviceTaskStatus deviceStatus)
        {
            if (deviceStatus != null)
            {
                // The task's own Status value is always replaced, so a forwarded report never
                // carries the task's pass or fail value.
                deviceStatus.Status.Status = ProgressSatus;

                // If we have fallback task left, it means current task failed -> just wait for the next task
                if (_TaskActors.Count > 0 && deviceStatus.Status.Description.Contains(TaskFailureMessage))
                {

                    return;
                }

                Context.Parent.Tell(deviceStatus);
            }
        }
    }
}
