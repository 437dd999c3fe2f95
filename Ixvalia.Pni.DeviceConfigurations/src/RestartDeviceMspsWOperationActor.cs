/*
 * Restarts a device through two SNMP task actors run under the RunSingle strategy: an MspsW
 * restart task and, added after it, a VxWorksW restart task. HandleDeviceTaskStatus relabels each
 * status as in progress and drops a report whose description contains the failure text while
 * _TaskActors is not empty. The parent therefore only sees a success, or the last outcome once no
 * tasks are left.
 */
using Akka.Actor;
using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;
using System;

namespace Ixvalia.Pni.DeviceConfigurations
{
    public class RestartDeviceMspsWOperationActor : RestartDeviceOperationActor
    {
        public RestartDeviceMspsWOperationActor() : base(TaskExecutionStrategy.RunSingle)
        {
        }

        private const string TaskFailureMessage = "Fail";

        protected override void Initialize()
        {
            // Creating our tasks

            _TaskActors.Add(GlobalActorsStage.CreateActor<RestartDeviceMspsWSnmpTaskActor>(Context, () => new RestartDeviceMspsWSnmpTaskActor(_Operation), _Operation.Device.MacAddress + ":" + nameof(RestartDeviceMspsWSnmpTaskActor)));
            _TaskActors.Add(GlobalActorsStage.CreateActor<RestartDeviceVxWorksWSnmpTaskActor>(Context, () => new RestartDeviceVxWorksWSnmpTaskActor(_Operation), _Operation.Device.MacAddress + ":" + nameof(RestartDeviceVxWorksWSnmpTaskActor)));

        }

        //We override this method to handle our fallback
        protected override void HandleDeviceTaskStatus(DeviceTaskStatus deviceStatus)
        {
            if (deviceStatus != null)
            {
                // Overwrites the task's Status with ProgressSatus before any forwarding, so the
                // parent cannot tell pass from fail by Status alone.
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
