using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO.FileTransferManagement
{
   public class FileUploadOperationActor : DeviceOperationWithDefinedTaskExecutionActor
    {
        public const string Name = "FileUploadOperationActor";
        public FileUploadOperationActor(TaskExecutionStrategy executionStrategy = TaskExecutionStrategy.PerformAll) : base(executionStrategy) { 
            PassStatus = DeviceStatusType.DeviceFileUploadSuccess;
            FailStatus = DeviceStatusType.OperationFailed;
            ProgressSatus = DeviceStatusType.DeviceFileUploadOngoing;
        }

        /// <summary>
        /// Empty implementation, since all the parameters are populated when the main actor is created
        /// </summary>
        protected override void Initialize()
        {
            // Nothing to do here, since all the parameter fill-ups are 
            // done when the FileUploadTaskActor is created.
        }
    }
}
