/*
 * Base operation actor for downloads from a device. It maps the generic pass, fail and progress
 * statuses onto the save-file-from-device values, and its Initialize adds no task actors, so each
 * subclass supplies its own.
 */
using Akka.Actor;
using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO.FileTransferManagement
{
    /// <summary>
    /// Defines the <see cref="FileDownloadOperationActor" />
    /// </summary>
    public class  FileDownloadOperationActor : DeviceOperationWithDefinedTaskExecutionActor
    {        
        /// <summary>
        /// Name
        /// </summary>
        public const string Name = "FileDownloadOperationActor";

        /// <summary>
        /// Serial is the default; the MSPS download subclass passes Parallel instead.
        /// </summary>
        public FileDownloadOperationActor(TaskExecutionStrategy executionStrategy = TaskExecutionStrategy.Serial): base(executionStrategy)
        {
            PassStatus = DeviceStatusType.SaveFileFromDeviceFinished;
            FailStatus = DeviceStatusType.OperationFailed;
            ProgressSatus = DeviceStatusType.SaveFileFromDeviceWait;
        }

        /// <summary>
        /// Initialize the task actors here
        /// </summary>
        protected override void Initialize()
        {
        }
    }
}
