/*
 * Defines the restart operation actor and the task actor that builds its IO parameters from the
 * operation's restart data.
 */
using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO;

namespace Ixvalia.Pni.DeviceConfigurations
{
    public class RestartDeviceOperationActor : DeviceOperationWithDefinedTaskExecutionActor
    {
        public const string Name = nameof(RestartDeviceOperationActor);

        /// <summary>
        /// By default, tasks run in sequence and only forward.
        /// </summary>
        public RestartDeviceOperationActor(TaskExecutionStrategy executionStrategy = TaskExecutionStrategy.SequentialForwardTasksOnly)
            : base(executionStrategy)
        {
            // Sets which device status reports success, failure and progress for a restart.
            PassStatus = DeviceStatusType.DeviceRestarted;
            FailStatus = DeviceStatusType.OperationFailed;
            ProgressSatus = DeviceStatusType.DeviceRestarting;
        }

        protected override void Initialize()
        {
        }
    }

    public class RestartDeviceTaskActor : DeviceIOOperationTaskActor
    {
        public const string TaskName = "RestartDevice";
        private string _DeviceFamily;

        public RestartDeviceTaskActor(DeviceOperation operation, string ioActionName,string deviceFamily) : base(ioActionName, operation)
        {
            TaskNameInternal = TaskName;
            _DeviceFamily = deviceFamily;
        }

        protected override IOActionData GetIoActionData()
        {
            // The "as" cast gives null when the operation's data is not a PniRestartDevice.
            return new RestartDeviceIOOperationData(_Operation.Data as PniRestartDevice,_DeviceFamily);
        }
    }


}
